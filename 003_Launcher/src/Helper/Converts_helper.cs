/*
 * Holds double comparisons that treat values within 1.53e-06 as equal, a formatter that renders
 * byte counts with units scaled by 1024, and three converters that turn a bool, a bool and count
 * pair, or a null check into Visibility. The four ordering comparisons build on AreClose.
 */
namespace Launcher.Helper
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;
    static class ConvertsHelper
    {
        public static bool AreClose(double value1, double value2)
        {
            // The exact check comes first so that equal infinities count as close; their
            // difference would be NaN and fail the range test.
            if (value1 == value2)
            {
                return true;
            }
            double delta = value1 - value2;
            // The tolerance is absolute, not relative: 1.0 and 1.000001 differ by 1e-06 and are
            // close, while NaN is never close to anything.
            return delta < 1.53e-06 && delta > -1.53e-06;
        }
        public static bool LessThan(double value1, double value2)
        {
            return value1 < value2 && !AreClose(value1, value2);
        }
        public static bool GreaterThan(double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }
        public static bool LessThanOrClose(double value1, double value2)
        {
            return value1 < value2 || AreClose(value1, value2);
        }
        public static bool GreaterThanOrClose(double value1, double value2)
        {
            return value1 > value2 || AreClose(value1, value2);
        }
        public static bool IsFinite(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
        public static bool IsFiniteNonNegative(double value)
        {
            // Small negatives within the tolerance, such as -1e-07, still pass as non-negative.
            return IsFinite(value) && GreaterThanOrClose(value, 0d);
        }
        private static readonly string[] LongSizeSuffixes = new string[]
        {
            "byte", "Kbyte", "Mbyte", "Gbyte", "Tbyte", "Pbyte", "Ebyte"
        };
        private static readonly string[] ShortSizeSuffixes = new string[]
        {
            "B", "KB", "MB", "GB", "TB", "PB", "EB"
        };
        public static string FormatBytes(long value, int decimalPlaces = 1, bool shortSuffixes = false)
        {
            if (decimalPlaces < 0)
            {
                throw new ArgumentOutOfRangeException("decimalPlaces");
            }
            if (value < 0L)
            {
                return "-" + FormatBytes(-value, decimalPlaces, shortSuffixes);
            }
            if (value == 0L)
            {
                // Zero is handled apart because its logarithm is negative infinity; with the
                // default one decimal place it prints as 0.0 bytes.
                return string.Format("{0:n" + decimalPlaces.ToString() + "} bytes", 0);
            }
            // Truncating the base-1024 logarithm gives the unit index; for 1536 the logarithm is
            // about 1.058, so the index is 1 and the size 1.5, printed as 1.5 Kbyte.
            int magnitude = (int)Math.Log((double)value, 1024.0);
            decimal adjustedSize = (decimal)value / (decimal)(1L << magnitude * 10);
            // A value that would round to 1000 or more moves up one unit: 1,048,000 bytes give
            // 1023.4 Kbyte at one decimal, so the size becomes about 0.9995 and prints as 1.0
            // Mbyte.
            if (Math.Round(adjustedSize, decimalPlaces) >= new decimal(1000))
            {
                magnitude++;
                adjustedSize /= new decimal(1024);
            }
            // Both arrays hold seven entries, enough for the largest long value, which lies just
            // under 8 Ebyte.
            string[] suffixes = LongSizeSuffixes;
            if (shortSuffixes)
            {
                suffixes = ShortSizeSuffixes;
            }
            return string.Format("{0:n" + decimalPlaces.ToString() + "} {1}", adjustedSize, suffixes[magnitude]);
        }

    }
    [ValueConversion(typeof(bool), typeof(Visibility))]
    class BoolToHiddenVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Unlike Collapsed, Hidden keeps the element's layout space, so surrounding content does
        /// not shift when it toggles.
        /// </summary>
        public static Visibility ToVisibility(bool value)
        {
            if (!value)
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToVisibility(System.Convert.ToBoolean(value));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
    class BoolAndCountToVisibilityConverter : IMultiValueConverter
    {
        public static Visibility ToVisibility(bool value)
        {
            if (!value)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
        /// <summary>
        /// Visible only when the first value is a true bool and the second an int above 1; a count
        /// of 1, a boxed long or any other shape gives Collapsed.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 2)
            {
                bool flag;
                int count;
                object current = values[0];
                if (current is bool)
                {
                    flag = (bool)current;
                    current = values[1];
                    if (current is int)
                    {
                        count = (int)current;
                        return ToVisibility(System.Convert.ToBoolean(flag && count > 1));
                    }
                }
            }
            return Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
    [ValueConversion(typeof(Nullable), typeof(Visibility))]
    class NotNullToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The parameter states whether the value is null, so true yields Collapsed and false
        /// yields Visible.
        /// </summary>
        public static Visibility ToVisibility(bool isNull)
        {
            if (!isNull)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToVisibility(System.Convert.ToBoolean(value == null));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
