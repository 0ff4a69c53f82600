using System.Windows;
using System.Windows.Controls;

namespace BluePrismCnv.Views;

/// <summary>
/// Interaction logic for ChooseGenerateSnippetsParamsPage.xaml
/// </summary>
public partial class ChooseGenerateSnippetsParamsPage : Page
{
    public ChooseGenerateSnippetsParamsPage()
    {
        // Loads the XAML; named elements exist only after this call.
        InitializeComponent();
    }
}
