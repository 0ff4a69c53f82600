/*
 * Hosts the process list and takes as its data context the BluePrismProcessesViewModel resolved
 * from the application's service container.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для BluePrismProcessesControl.xaml
/// </summary>
public partial class BluePrismProcessesControl : UserControl
{
    public BluePrismProcessesControl()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<BluePrismProcessesViewModel>();
    }
}
