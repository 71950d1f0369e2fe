/*
 * Maps a bool to Visibility in reverse: false shows the element and true collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Launcher.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class InversedBoolToVisibilityConverter : IValueConverter
    {
        public static Visibility Convert(bool value)
        {
            if (!value) return Visibility.Collapsed;
            return Visibility.Visible;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The input is negated before the shared mapping, so a null source, which reads as
            // false, gives Visible.
            return Convert(!System.Convert.ToBoolean(value));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
