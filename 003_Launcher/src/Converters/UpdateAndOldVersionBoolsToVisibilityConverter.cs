/*
 * Shows an element for the one pair of bound bools in which the first is true and the second
 * false, and collapses it for every other input.
 */
using System.Windows;
using System.Windows.Data;

namespace Launcher.Converters
{
	[ValueConversion(typeof(bool[]), typeof(Visibility))]
	public class UpdateAndOldVersionBoolsToVisibilityConverter : IMultiValueConverter
	{
		public static Visibility Convert(bool value)
		{
			if (!value) return Visibility.Collapsed;
			return Visibility.Visible;
		}
		public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Anything other than exactly two bool values, such as an unset binding value, falls
			// through to Collapsed.
			if (values.Length == 2)
			{
				if (values[0] is bool checkUpdate && values[1] is bool updateIsAvailable)
				{
					return Convert(checkUpdate && !updateIsAvailable);
				}
			}
			return Convert(false);
		}
		public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
