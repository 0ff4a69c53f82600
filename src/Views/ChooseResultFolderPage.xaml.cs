/*
 * Hosts the result-folder choice and takes as its data context the
 * ChooseResultFolderAndConvertingViewModel resolved from the service container.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ChooseResultFolderPage.xaml
/// </summary>
public partial class ChooseResultFolderPage : Page
{
    public ChooseResultFolderPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ChooseResultFolderAndConvertingViewModel>();
    }
}
