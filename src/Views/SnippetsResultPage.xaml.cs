/*
 * Hosts the snippets result and takes as its data context the SnippetsResultViewModel resolved
 * from the service container.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для SnippetsResultPage.xaml
/// </summary>
public partial class SnippetsResultPage : Page
{
    public SnippetsResultPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<SnippetsResultViewModel>();
    }
}
