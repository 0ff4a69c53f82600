using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для OptionsControl.xaml
/// </summary>
public partial class OptionsControl : UserControl
{
    public OptionsControl()
    {
        // InitializeComponent loads the control markup; named elements are null before it runs.
        InitializeComponent();
        DataContext = Ioc.Default.GetService<OptionsViewModel>();
    }

    // These folders feed the Convert tab's CanConvert as well.
    private void Path_TextChanged(object sender, TextChangedEventArgs e) => Ioc.Default.GetService<ConvertViewModel>()?.RaiseCanConvertChangedCommand.Execute(null);
}
