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
    }
}
