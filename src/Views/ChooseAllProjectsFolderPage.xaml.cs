/*
 * Page code-behind that takes its data context from the container's singleton view model, so state
 * survives navigation, and on every change of the path text executes that view model's
 * RaiseCanGenerateChangedCommand without a parameter.
 */
using System.Windows;
using System.Windows.Controls;
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Interaction logic for ChooseAllProjectsFolderPage.xaml
/// </summary>
public partial class ChooseAllProjectsFolderPage : Page
{
    public ChooseAllProjectsFolderPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ChooseAllProjectsFolderViewModel>();
    }

    private void Path_TextChanged(object sender, TextChangedEventArgs e) => (DataContext as ChooseAllProjectsFolderViewModel)?.RaiseCanGenerateChangedCommand.Execute(null);
}
