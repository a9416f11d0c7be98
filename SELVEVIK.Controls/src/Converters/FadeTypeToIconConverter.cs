namespace SELVEVIK.Controls.Converters
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    using Models;

    #endregion

    /// <summary>
    /// Converts a <see cref="FadeType"/> into the matching icon from the application resources.
    /// </summary>
    public class FadeTypeToIconConverter : IValueConverter
    {
        /// <summary>
        /// Converts a fade type into its icon.
        /// </summary>
        /// <param name="value">The fade type.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The icon, or null when the fade type has none.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any value that is not a FadeType throw instead of yielding an empty image.
            if (!(value is FadeType))
            {
                throw new ArgumentException("FadeTypeToIconConverter can only convert from FadeType's");
            }

            // Icons come from the application resources; a missing key, or a resource that is not
            // an ImageSource, yields null.
            switch ((FadeType)value)
            {
                case FadeType.CrossFade:
                    return Application.Current.Resources["icon_fade_cross"] as ImageSource;
                case FadeType.FadeIn:
                    return Application.Current.Resources["icon_fade_in"] as ImageSource;
                case FadeType.FadeOut:
                    return Application.Current.Resources["icon_fade_out"] as ImageSource;
                // FadeType.None and any other value have no icon.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The converter parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Nothing; always throws.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }
}
