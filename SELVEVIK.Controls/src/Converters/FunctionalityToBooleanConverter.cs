/*
 * Converts a ViewFunctionality flags value to true when it shares at least one bit with the enum
 * member named in the string parameter. A null parameter or a value of another type gives false,
 * and converting back yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SELVEVIK.Controls.UserControls;

namespace SELVEVIK.Controls.Converters
{
    public class FunctionalityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null) return false;

            var enumObj = Enum.Parse(typeof(ViewFunctionality), (string) parameter);
            if (enumObj.GetType() != typeof(ViewFunctionality)) return false;
            if (value.GetType() != typeof(ViewFunctionality)) return false;

            var param = (ViewFunctionality) enumObj;
            var val = (ViewFunctionality) value;

            // Any shared bit is enough, so a value with several flags set matches a parameter
            // naming just one of them.
            return (val & param) > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
