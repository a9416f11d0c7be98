/*
 * Maps a double to its base-10 logarithm and back by raising 10 to the value, so 100 converts to 2
 * and 2 converts back to 100. Zero gives negative infinity and negative values give NaN.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SELVEVIK.Controls.CustomControls
{
    public class DoubleToLog10Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sourceValue = (double)value;
            return Math.Log10(sourceValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sourceValue = (double)value;
            return Math.Pow(10, sourceValue);
        }
    }
}
