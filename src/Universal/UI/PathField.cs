using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Helpers;

namespace Universal.UI;

/// <summary>
/// Attached path check for a TextBox: Kind is "File", "Folder" or "OptionalFolder" (empty is no
/// error); HasError tells whether the text names no existing file or folder. Relative paths
/// resolve under the exe folder. Bind HasError with Mode=OneWayToSource.
/// </summary>
public static class PathField
{
    public static readonly DependencyProperty KindProperty =
        DependencyProperty.RegisterAttached("Kind", typeof(string), typeof(PathField), new PropertyMetadata(null, OnKindChanged));

    public static string? GetKind(DependencyObject d) => (string?)d.GetValue(KindProperty);
    public static void SetKind(DependencyObject d, string? value) => d.SetValue(KindProperty, value);

    public static readonly DependencyProperty HasErrorProperty =
        DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(PathField), new PropertyMetadata(false));

    public static bool GetHasError(DependencyObject d) => (bool)d.GetValue(HasErrorProperty);
    public static void SetHasError(DependencyObject d, bool value) => d.SetValue(HasErrorProperty, value);

    private static void OnKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox textBox) return;
        textBox.TextChanged -= OnTextChanged;
        textBox.TextChanged += OnTextChanged;
        textBox.Loaded -= OnLoaded;
        textBox.Loaded += OnLoaded;
        Check(textBox);
    }

    private static void OnTextChanged(object sender, TextChangedEventArgs e) => Check((TextBox)sender);

    // Re-checked on load, when the HasError binding has its view model.
    private static void OnLoaded(object sender, RoutedEventArgs e) => Check((TextBox)sender);

    private static void Check(TextBox textBox)
    {
        string? kind = GetKind(textBox);
        string text = textBox.Text.Trim();
        bool hasError;
        if (text.Length == 0)
        {
            hasError = kind != "OptionalFolder";
        }
        else
        {
            string path = text.GetAbsolutePath();
            hasError = kind == "File" ? !File.Exists(path) : !Directory.Exists(path);
        }

        // SetCurrentValue keeps the binding; UpdateSource also pushes an unchanged value.
        textBox.SetCurrentValue(HasErrorProperty, hasError);
        BindingExpression? binding = BindingOperations.GetBindingExpression(textBox, HasErrorProperty);
        if (binding?.Status == BindingStatus.Active)
        {
            binding.UpdateSource();
        }
    }
}
