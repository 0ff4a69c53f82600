/*
 * Page code-behind bound to the container's singleton view model; each change to the path text
 * executes its RaiseCanGenerateChangedCommand with a null parameter, and nothing runs if the data
 * context is another type.
 */
using System.Windows;
using System.Windows.Controls;
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Interaction logic for ChooseGenerateSnippetsParamsPage.xaml
/// </summary>
public partial class ChooseGenerateSnippetsParamsPage : Page
{
    public ChooseGenerateSnippetsParamsPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ChooseGenerateSnippetsParamsViewModel>();
    }

    private void Path_TextChanged(object sender, TextChangedEventArgs e) => (DataContext as ChooseGenerateSnippetsParamsViewModel)?.RaiseCanGenerateChangedCommand.Execute(null);
}
