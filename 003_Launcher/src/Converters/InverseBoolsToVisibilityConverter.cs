/*
 * Shows an element only when none of several bound bools is true and collapses it as soon as any
 * one is true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Launcher.Converters
{
    [ValueConversion(typeof(bool[]), typeof(Visibility))]
    public class InverseBoolsToVisibilityConverter : IMultiValueConverter
    {
        public static Visibility Convert(bool value)
        {
            if (!value) return Visibility.Collapsed;
            return Visibility.Visible;
        }
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An empty array has no true value, so it yields Visible; each value must be a bool or
            // Cast throws.
            return Convert(!values.Cast<bool>().ToList().Any(x => x));
        }
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
