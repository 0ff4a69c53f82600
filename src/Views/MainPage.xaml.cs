/*
 * Shows the main page with the MainPageViewModel from the service container as its data context,
 * and runs that view model's PageLoadedCommand once the page has loaded.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для MainPage.xaml
/// </summary>
public partial class MainPage : Page
{
    public MainPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<MainPageViewModel>();
    }

    private void Page_Loaded(object sender, RoutedEventArgs e) => (DataContext as MainPageViewModel)?.PageLoadedCommand.Execute(null);
}
