/*
 * Compares a bound int with an integer given as a string parameter, giving true on a match.
 * Converting back writes that integer to the source only when the target becomes true.
 */
using System;
using System.Windows.Data;

namespace SELVEVIK.Controls.Converters
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class IntegerEqualityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is int integer))
            {
                throw new ArgumentException();
            }

            if (!(parameter is string integerAsString))
            {
                throw new ArgumentException();
            }

            // If parsing fails, expectation stays 0, so an unparsable parameter is compared with
            // zero.
            int.TryParse(s: integerAsString, result: out var expectation);

            return integer == expectation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool checkedValue))
            {
                return Binding.DoNothing;
            }

            if (!(parameter is string integerAsString))
            {
                return Binding.DoNothing;
            }

            // A false value leaves the source unchanged, so clearing one target does not overwrite
            // the value set by another.
            if (!checkedValue)
            {
                return Binding.DoNothing;
            }

            return int.TryParse(s: integerAsString, result: out var integer)
                ? integer
                : Binding.DoNothing;
        }
    }
}
