using System;
using System.Globalization;
using System.Windows.Data;
using SELVEVIK.Controls.UserControls.Upload;

namespace SELVEVIK.Controls.Converters
{
    /// <summary>
    /// Reports whether an upload type matches the type named in the converter parameter;
    /// Surface matches every parameter.
    /// </summary>
    public class UploadTypeToBooleanMatchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-UploadType value throws here rather than returning false.
            if (!(value is UploadType))
                throw new ArgumentException("UploadTypeToBooleanMatchConverter can only convert from UploadTypes");

            //All types
            if ((UploadType) value == UploadType.Surface) return true;
            // The comparison ignores case, so a parameter of "surface" or "SURFACE"
            // matches the same enum member.
            if (((UploadType) value).ToString().ToLower() == parameter.ToString().ToLower()) return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
