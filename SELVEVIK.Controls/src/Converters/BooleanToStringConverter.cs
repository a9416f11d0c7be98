/*
 * Converts a bool to one of two texts taken from a converter parameter written as "true text|false
 * text". The converter can also turn a text back into a bool. A missing or malformed parameter
 * throws an ArgumentException in both directions. A value of the wrong type throws when converting
 * forward and is ignored when converting back.
 */
using System;
using System.Windows.Data;

namespace SELVEVIK.Controls.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class BooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(parameter is string translation))
            {
                throw new ArgumentException();
            }

            if (!(value is bool))
            {
                throw new ArgumentException();
            }

            var translations = translation.Split('|');

            if (translations.Length < 2)
            {
                throw new ArgumentException("Please provide the translation as a string split by the | character");
            }

            // For example, with the parameter "On|Off", true gives "On" and false gives "Off"; any
            // segments after the second are ignored.
            return object.Equals(true, value) ? translations[0] : translations[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(parameter is string translation))
            {
                return Binding.DoNothing;
            }

            if (!(value is string))
            {
                return Binding.DoNothing;
            }

            var translations = translation.Split('|');

            if (translations.Length < 2)
            {
                throw new ArgumentException("Please provide the translation as a string split by the | character");
            }

            // Only an exact, case-sensitive match with the first segment gives true, so the second
            // segment and any other text both give false.
            return object.Equals(translations[0], value);
        }
    }
}
