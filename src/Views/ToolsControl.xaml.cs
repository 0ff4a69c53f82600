/*
 * Binds the tools tab to the ToolsViewModel from the service container. On any path text change,
 * it asks that view model to re-evaluate whether generation can run.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ToolsControl.xaml
/// </summary>
public partial class ToolsControl : UserControl
{
    public ToolsControl()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ToolsViewModel>();
    }

    private void Path_TextChanged(object sender, TextChangedEventArgs e) => (DataContext as ToolsViewModel)?.RaiseCanGenerateChangedCommand.Execute(null);
}
