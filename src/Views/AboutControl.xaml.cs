using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для AboutControl.xaml
/// </summary>
public partial class AboutControl : UserControl
{
    public AboutControl()
    {
        InitializeComponent();
        DataContext = new AboutViewModel();
    }

    public class AboutViewModel : ObservableObject
    {
        public IRelayCommand OpenMySite { get; } = new RelayCommand(() =>
        {
            try
            {
                // UseShellExecute lets the shell open the URL in the default browser; any failure
                // to start it is ignored.
                Process.Start(new ProcessStartInfo { FileName = "https://www.vendor.example", UseShellExecute = true });
            }
            catch { }
        });

        public AboutViewModel() => CopyMyEmailCommand = new RelayCommand(() => Clipboard.SetDataObject(MyEmail));

        public string CopyRightText
        {
            // Recomputed from the current year on every read.
            get => $"(c) DalroNo software. 18{DateTime.Now.Year.ToString().Substring(2)} - {DateTime.Now.Year} -:)";
        }
        public string AppInfo
        {
            // Name and version come from the assembly running this code.
            get => $"{Assembly.GetExecutingAssembly().GetName().Name} {Assembly.GetExecutingAssembly().GetName().Version}";
        }

        public string MyEmail
        {
            get => "info@vendor.example";
        }

        public ICommand CopyMyEmailCommand { get; }
    }
}
