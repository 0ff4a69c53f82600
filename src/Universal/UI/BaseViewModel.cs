/*
 * Gives view models a static shortcut that resolves T from Ioc.Default on every access.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace Universal.UI;

public abstract class BaseViewModel<T> : ObservableObject where T : class
{
    protected static T _this => Ioc.Default.GetService<T>()!;
}
