/*
 * Holds the converting control and two converters that turn a StageEm value into Visibility. One
 * converter shows an element only in the Working stage, the other only in the Done stage.
 */
namespace BluePrismCnv.Views;

/// <summary>
/// Логика взаимодействия для ConvertingControl.xaml
/// </summary>
public partial class ConvertingControl : UserControl
{
    public ConvertingControl()
    {
        InitializeComponent();
    }
}

public class WorkingToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any other stage collapses the element; a value that is not a StageEm makes the cast
        // throw.
        return (StageEm)value == StageEm.Working ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Converting back is not supported, so bindings that use these converters must be one-way.
        throw new NotSupportedException();
    }
}
public class DoneToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return (StageEm)value == StageEm.Done ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
