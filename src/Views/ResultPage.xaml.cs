/*
 * Hosts the result view and takes as its data context the ResultViewModel resolved from the
 * service container.
 */
using Microsoft.Web.WebView2.Core;
using System.Windows.Controls;
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ResultPage.xaml
/// </summary>
public partial class ResultPage : Page
{
    public ResultPage()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ResultViewModel>();
    }
}
