/*
 * Chooses a solid brush colour for a single network configuration status passed as a multi-binding
 * value. The conversion is one-way. When the binding does not supply exactly one value, the
 * converter returns the description of UnassignedOffline instead of a brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using SELVEVIK.Common;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.Converters
{
    public class NetworkConfigurationStatusToBrushConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other number of values returns the result of GetDescription, not a brush.
            if (values.Length != 1)
            {
                return NetworkConfigurationStatus.UnassignedOffline.GetDescription();
            }

            // A null value or a value of another type is treated as UnassignedOffline.
            var status = values[0] is NetworkConfigurationStatus enumValue ? enumValue : NetworkConfigurationStatus.UnassignedOffline;

            return GetBrushFromNetworkConfigurationStatus(status);
        }

        /// <summary>
        /// Offline, Online and UnassignedOnline each get their own colour, and every other status
        /// gets the grey default.
        /// </summary>
        private static Brush GetBrushFromNetworkConfigurationStatus(NetworkConfigurationStatus enumeration)
        {
            // All fully opaque. UnassignedOffline and any status not listed below keep this default colour.
            var color = Color.FromArgb(255, 204, 204, 204);

            switch (enumeration)
            {
                case NetworkConfigurationStatus.Offline:
                    color = Color.FromArgb(255, 205, 32, 44);
                    break;
                case NetworkConfigurationStatus.Online:
                    color = Color.FromArgb(255, 91, 143, 34);
                    break;
                case NetworkConfigurationStatus.UnassignedOnline:
                    color = Color.FromArgb(255, 233, 131, 0);
                    break;
            }

            // A new brush is created on each call.
            return new SolidColorBrush(color);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
