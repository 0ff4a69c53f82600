/*
 * Binds the convert tab to the ConvertViewModel from the service container and forwards the tab's
 * load and text-change events to that view model's commands. Each handler does nothing when the
 * data context is not a ConvertViewModel.
 */
using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Infrastructure;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Text.Unicode;
using System.Windows.Controls;
using System.Windows.Markup;
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ConvertControl.xaml
/// </summary>
public partial class ConvertControl : UserControl
{
    public ConvertControl()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ConvertViewModel>();
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e) => (DataContext as ConvertViewModel)?.LoadedCommand.Execute(this);

    /// <summary>
    /// The project-file change is reported first; then the availability of converting is
    /// re-evaluated, as it is for any other path.
    /// </summary>
    private void ProjectFile_TextChanged(object sender, TextChangedEventArgs e)
    {
        (DataContext as ConvertViewModel)?.BluePrismProjectFileChangedCommand.Execute(e);
        Path_TextChanged(sender, e);
    }

    private void Path_TextChanged(object sender, TextChangedEventArgs e) => (DataContext as ConvertViewModel)?.RaiseCanConvertChangedCommand.Execute(null);
}
