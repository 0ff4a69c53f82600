namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ToolsControl.xaml
/// </summary>
public partial class ToolsControl : UserControl
{
    public ToolsControl()
    {
        // InitializeComponent loads the control markup; named elements are null before it runs.
        InitializeComponent();
    }
}
