using System.Windows;
using System.Windows.Controls;

namespace BluePrismCnv.Views;

/// <summary>
/// Interaction logic for ChooseAllProjectsFolderPage.xaml
/// </summary>
public partial class ChooseAllProjectsFolderPage : Page
{
    public ChooseAllProjectsFolderPage()
    {
        // Loads the XAML; named elements exist only after this call.
        InitializeComponent();
    }
}
