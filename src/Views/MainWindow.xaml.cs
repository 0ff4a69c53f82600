/*
 * Sets up the navigation window that hosts the pages. It starts on MainPage, saves the settings on
 * every change, and replaces missing or invalid folder settings with defaults. It also listens for
 * messages that update the title and the taskbar progress. The window location is restored on load
 * and stored on close.
 */
using BluePrismCnv.Business;
using BluePrismCnv.Infrastructure;
using CommunityToolkit.Mvvm.Messaging;
using Helpers;
using SherpaCore;
using System.ComponentModel;
using System.IO;
using System.Windows.Navigation;
using System.Windows.Shell;
using System.Windows.Threading;
using Universal;

namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для MainWindow.xaml
/// </summary>
public partial class MainWindow : NavigationWindow
{
    public const string ReleaseDate = "2025.05.05";

    const string mainTitle = $"BluePrism - DalroNo Converter ({ReleaseDate})";

    public MainWindow()
    {
        StartPage = new Uri("MainPage.xaml", UriKind.Relative);

        InitializeComponent();

        // Every settings change is saved at once, so each default assigned below is persisted as
        // well.
        Settings.Default.PropertyChanged += (s, e) => Settings.Default.Save();

        // check settings for actual values
        if (string.IsNullOrWhiteSpace(Settings.Default.ToolboxXamlFolder) || !Directory.Exists(Settings.Default.ToolboxXamlFolder))
        {
            // An empty or missing toolbox folder becomes the path of the application-data folder
            // relative to the default folder.
            Settings.Default.ToolboxXamlFolder = Path.GetRelativePath(AppData.DefaultFolder, AppData.AppDatasFolder);
        }
        if (string.IsNullOrWhiteSpace(Settings.Default.ExternalDllsFolder) || !Directory.Exists(Settings.Default.ExternalDllsFolder))
        {
            Settings.Default.ExternalDllsFolder = FileHelper.ExeFolder;
        }
        if (string.IsNullOrWhiteSpace(Settings.Default.SherpaLibraryFolder))
        {
            // The library folder is set only when it is empty and the designer library under the
            // roaming application-data folder exists; a BluePrism subfolder is then created if
            // needed.
            var sherpaLib = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalroNo\\Designer\\Library");
            if (Directory.Exists(sherpaLib))
            {
                sherpaLib = Path.Combine(sherpaLib, "BluePrism");
                FileHelper.EnsureFolderExists(ref sherpaLib);
                Settings.Default.SherpaLibraryFolder = sherpaLib;
            }
        }
        if (string.IsNullOrWhiteSpace(Settings.Default.AllBluePrismProjectsFolder) || !Directory.Exists(Settings.Default.AllBluePrismProjectsFolder))
        {
            Settings.Default.AllBluePrismProjectsFolder = FileHelper.ExeFolder;
        }


        // subscribe on messages
        WeakReferenceMessenger.Default.Register<UpdateTitleMessage>(this, (r, m) => Title = mainTitle + " > " + m.Value);
        DataContext = this;

        TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
        // Progress values are applied through the UI dispatcher, so the message can be sent from
        // any thread.
        WeakReferenceMessenger.Default.Register<TaskbarProgessMessage>(this, (r, m) => Application.Current.Dispatcher.Invoke(() => TaskbarItemInfo.ProgressValue = m.Value));

        DataTableFwSerializer.Encoding = AppConfig.Instance.ChildProcessConsoleEncoding;
    }


    public Uri StartPage { get; }

    private void Window_Loaded(object sender, RoutedEventArgs e) => WindowTools.RestoreLocationWithinScreen(this, Settings.Default.Location);

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        if (IsVisible)
        {
            // The location is saved only while the window is visible.
            Settings.Default.Location = WindowTools.SaveLocation(this);
        }
    }

    private void Window_Navigated(object sender, NavigationEventArgs e)
    {
        // Each navigation shows the page title after the main title; the content must be a Page,
        // or the cast throws.
        Title = mainTitle + " > " + ((Page)e.Content).Title;
    }
}
