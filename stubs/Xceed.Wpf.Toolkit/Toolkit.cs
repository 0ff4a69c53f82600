// Stand-in for the Xceed WPF toolkit (Extended.Wpf.Toolkit), which no registry here serves: only
// the members this program uses.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// Content shown in place, hidden until Show().
    /// </summary>
    public class WindowControl : ContentControl
    {
        public WindowControl() => Visibility = Visibility.Collapsed;

        public event EventHandler? Closed;

        public void Show() => Visibility = Visibility.Visible;

        public void Close()
        {
            Visibility = Visibility.Collapsed;
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    using Xceed.Wpf.Toolkit.Primitives;

    /// <summary>
    /// This stub passes the call on to the WPF system message box, whereas the toolkit shows its
    /// own styled message window.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(Window owner, string messageText, string caption = "",
                                            MessageBoxButton button = MessageBoxButton.OK,
                                            MessageBoxImage icon = MessageBoxImage.None)
            => System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
    }

    public class ChildWindow : WindowControl
    {
        private bool? _dialogResult;

        /// <summary>
        /// A plain value, so a worker thread can read it; setting it closes the window.
        /// </summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                Close();
            }
        }
    }

    /// <summary>
    /// A button whose DropDownContent shows in a popup below it while IsOpen.
    /// </summary>
    public class DropDownButton : Button
    {
        private readonly Popup _popup = new() { Placement = PlacementMode.Bottom };

        /// <summary>
        /// Clicking does not open the popup in this stub; IsOpen changes only through bindings or
        /// the popup itself, whereas the toolkit's button opens on click.
        /// </summary>
        public DropDownButton()
        {
            _popup.PlacementTarget = this;
            _popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsOpen)) { Source = this, Mode = BindingMode.TwoWay });
            _popup.SetBinding(DataContextProperty, new Binding(nameof(DataContext)) { Source = this });
        }

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DropDownButton));

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(DropDownButton),
                                        new PropertyMetadata(null, (d, e) => ((DropDownButton)d)._popup.Child = e.NewValue as UIElement));

        public object? DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }
    }
}
