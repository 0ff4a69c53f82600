/*
 * Page navigation contract: open a page by name, go back, and observe navigation.
 */
namespace BluePrismCnv.Infrastructure;

using System.Windows.Navigation;

public interface INavigationService
{
    event NavigatingCancelEventHandler Navigating;

    void NavigateToView(string pageName);

    void GoBack();
}
