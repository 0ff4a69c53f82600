/*
 * Packs a log text block and a child window from a multi-binding into one record, so a command
 * receives both as a single parameter.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;

namespace BluePrismCnv.ViewModels
{
    public record ConvertParameter(TextBlock Log, ChildWindow CleanObjFilesDecisionWin);

    public class ConvertParameterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding order matters: the first value must be the TextBlock and the second the
            // ChildWindow, otherwise the casts throw.
            return new ConvertParameter((TextBlock)values[0], (ChildWindow)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
