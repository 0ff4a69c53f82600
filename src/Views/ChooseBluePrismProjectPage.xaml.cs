/*
 * Page code-behind bound to the container's singleton view model; each change to the project file
 * text executes BluePrismProjectFileChangedCommand with the TextChangedEventArgs as its parameter,
 * skipped if the data context is another type.
 */
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Interaction logic for ChooseBluePrismProjectPage.xaml
/// </summary>
public partial class ChooseBluePrismProjectPage : Page
{
    public ChooseBluePrismProjectPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ChooseBluePrismProjectViewModel>();
    }

    private void ProjectFile_TextChanged(object sender, TextChangedEventArgs e) => (DataContext as ChooseBluePrismProjectViewModel)?.BluePrismProjectFileChangedCommand.Execute(e);
}
