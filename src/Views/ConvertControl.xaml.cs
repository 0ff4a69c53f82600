using BluePrismCnv.Business.Sherpa;
using BluePrismCnv.Infrastructure;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Text.Unicode;
using System.Windows.Controls;
using System.Windows.Markup;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ConvertControl.xaml
/// </summary>
public partial class ConvertControl : UserControl
{
    public ConvertControl()
    {
        // InitializeComponent loads the control markup; named elements are null before it runs.
        InitializeComponent();
    }
}
