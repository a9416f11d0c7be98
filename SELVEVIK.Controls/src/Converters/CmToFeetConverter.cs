/*
 * Formats a length held in centimetres as feet, whole inches and an inch fraction rounded to the
 * nearest sixteenth, such as "5' 10 7/8''". The conversion is one-way. Any value that cannot be
 * unboxed as a double yields null.
 */
using System;
using System.Windows.Data;

namespace SELVEVIK.Controls.Converters
{
    public class CmToFeetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;

            try
            {
                // A boxed int or any other non-double throws here, and the catch below turns that
                // into null.
                var cm = (double)value;
                var meters = cm / 100;
                // Rounded to the nearest sixteenth first, so a fraction that rounds up carries into
                // the whole inches and feet.
                var inches = Math.Round(meters * 39.370078740157474 * 16) / 16;
                // For example, 180 cm gives 70.866 inches, which rounds to 70.875; that is 5 feet
                // and 10.875 inches, shown as 10 whole inches with a remainder of 0.875.
                var feetAndInches = new { Feet = Math.Floor(inches / 12), Inches = Math.Round(inches % 12, 2) };
                var remainder = inches % 1;

                return $"{feetAndInches.Feet}' {Math.Floor(feetAndInches.Inches)} {this.ConvertToSixteenthFraction(remainder)}''";
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private string ConvertToSixteenthFraction(double input)
        {
            return this.ConvertToFraction(input, 16);
        }

        private string ConvertToFraction(double input, int denominator)
        {
            // The input is a multiple of 1/16 below 1, so the numerator here is 0 to 15, and 0.875
            // gives 14.
            var numerator = (int)Math.Round(input * denominator);

            if (numerator == 0)
            {
                return $"{numerator}";
            }

            // Halving both parts reduces the fraction, so 14/16 becomes 7/8; an odd numerator is
            // left as it is.
            while (numerator % 2 == 0)
            {
                numerator = numerator / 2;
                denominator = denominator / 2;
            }

            return $"{numerator}/{denominator}";
        }
    }
}
