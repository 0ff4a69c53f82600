/*
 * Hosts the duplicates map results and takes as its data context the DuplicatesMapResultsViewModel
 * resolved from the service container.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для DuplicatesMapResultPage.xaml
/// </summary>
public partial class DuplicatesMapResultPage : Page
{
    public DuplicatesMapResultPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<DuplicatesMapResultsViewModel>();
    }
}
