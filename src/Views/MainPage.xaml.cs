namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для MainPage.xaml
/// </summary>
public partial class MainPage : Page
{
    public MainPage()
    {
        // InitializeComponent loads the page markup; named elements are null before it runs.
        InitializeComponent();
    }
}
