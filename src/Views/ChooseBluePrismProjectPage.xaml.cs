using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace BluePrismCnv.Views;

/// <summary>
/// Interaction logic for ChooseBluePrismProjectPage.xaml
/// </summary>
public partial class ChooseBluePrismProjectPage : Page
{
    public ChooseBluePrismProjectPage()
    {
        // Loads the XAML and assigns politicsContainer and politicsDropDownButton.
        InitializeComponent();
    }
}
