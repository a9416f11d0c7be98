/*
 * Picks an icon from the application resources for a network configuration's role. The key is
 * built from a role prefix and a suffix, and the suffix is chosen by the parameter, so one binding
 * can show either the normal or the hover variant. A null value maps to the unassigned icon, and a
 * value that is not a NetworkConfiguration throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.Converters
{
    public class NetworkConfigurationToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resourceSuffix = "org";
            // Any parameter other than "true" (any case), such as "false", "1" or none, gives the
            // normal icon.
            if (string.Equals(parameter?.ToString().ToLower(), "true"))
            {
                // Example: a Master configuration with parameter "True" is lowered to "true" and
                // looks up "icon_master_hov".
                resourceSuffix = "hov";
            }
            #region Null value
            //Null value
            if (value == null) return Application.Current.Resources["icon_unassigned_"+resourceSuffix] as ImageSource;
            #endregion

            //Wrong type
            if (!(value is NetworkConfiguration))
                throw new ArgumentException("NetworkConfigurationToImageSourceConverter can only convert from NetworkConfigurations");

            var config = (NetworkConfiguration)value;
            switch (config.Role)
            {
                case Role.Master:
                    return Application.Current.Resources["icon_master_"+resourceSuffix] as ImageSource;
                case Role.Slave:
                    return Application.Current.Resources["icon_slave_"+resourceSuffix] as ImageSource;
                case Role.Standalone:
                    return Application.Current.Resources["icon_standalone_"+resourceSuffix] as ImageSource;
            }
            // Roles outside the three cases give no image, and a key missing from the resources
            // also yields null through the as cast.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The icon is derived one way only, so two-way bindings are not supported.
            throw new NotSupportedException();
        }
    }
}
