/*
 * Builds a StrokeDashArray from a bound diameter and stroke thickness, so that the stroke draws
 * three quarters of a circle's outline and leaves the last quarter as a gap.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Launcher.Converters
{
    public class DiameterAndThicknessToStrokeDashArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double diameter, thickness;

            if (values.Length < 2
                || !double.TryParse(values[0].ToString(), out diameter)
                || !double.TryParse(values[1].ToString(), out thickness))
                return new DoubleCollection(Enumerable.Repeat<Double>(0, 1));

            double circumference = (Double)(Math.PI * diameter);

            double arcPercentage = (Double)0.75;

            double firstDashLength = circumference * arcPercentage;
            double secondDashLength = circumference - firstDashLength;

            // WPF measures dash lengths in multiples of the stroke thickness, hence the division;
            // for diameter 40 and thickness 4 the circumference is about 125.66, giving 94.25 and
            // 31.42, or 23.56 and 7.85 after dividing.
            return new DoubleCollection { firstDashLength / thickness, secondDashLength / thickness };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
