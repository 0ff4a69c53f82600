namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для MainDevPage.xaml
/// </summary>
public partial class MainDevPage : Page
{
    public MainDevPage()
    {
        // InitializeComponent loads the page markup; named elements are null before it runs.
        InitializeComponent();
    }
}
