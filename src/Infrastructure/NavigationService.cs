/*
 * Navigates the application's main window to XAML pages under the Views folder, such as
 * "../Views/Start.xaml" for the name Start. The window is looked up on first use and cached. Until
 * a NavigationWindow is found, both calls do nothing.
 */
namespace BluePrismCnv.Infrastructure;

using System.Windows.Navigation;

public class NavigationService : INavigationService
{
    private NavigationWindow _mainFrame = null!;

    public event NavigatingCancelEventHandler Navigating = null!;

    public void NavigateToView(string pageName)
    {
        Uri pageUri = new($"../Views/{pageName}.xaml", UriKind.Relative);

        if (_ensureMainFrame())
        {
            _mainFrame.Navigate(System.Windows.Application.LoadComponent(pageUri) as System.Windows.Controls.Page);
        }
    }

    public void GoBack()
    {
        if (_ensureMainFrame() && _mainFrame.CanGoBack)
        {
            _mainFrame.GoBack();
        }
    }

    private bool _ensureMainFrame()
    {
        if (_mainFrame != null)
        {
            return true;
        }

        // The lookup succeeds only if the main window is a NavigationWindow. The window's
        // Navigating event is forwarded once, when the window is first cached. Navigations that
        // happen before the first call here are not raised.
        _mainFrame = System.Windows.Application.Current.MainWindow as NavigationWindow;
        if (_mainFrame != null)
        {
            _mainFrame.Navigating += (s, e) =>
            {
                Navigating?.Invoke(s, e);
            };

            return true;
        }

        return false;
    }
}
