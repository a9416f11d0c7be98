/*
 * Reports whether the bound value equals the parameter using object.Equals. A string parameter
 * from markup does not equal a number of the same digits. Converting back writes the parameter for
 * true and throws for false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SELVEVIK.Controls.CustomControls
{
    public class EqualityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (((bool)value))
            {
                return parameter;
            }
            throw new Exception("EqualityToBooleanConverter: It's false, I won't bind back.");
        }
    }
}
