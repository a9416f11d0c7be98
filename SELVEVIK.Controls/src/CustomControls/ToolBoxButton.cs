/*
 * A Button carrying a default icon and a hover icon as dependency properties, both null until set,
 * for a style or template to choose between. Overriding DefaultStyleKey in the static constructor
 * makes WPF search for a default style keyed by ToolBoxButton instead of reusing the Button style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SELVEVIK.Controls.CustomControls
{
    public class ToolBoxButton : Button
    {
        public static readonly DependencyProperty IconDefaultProperty = DependencyProperty.Register("IconDefault", typeof(ImageSource), typeof(ToolBoxButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IconHoverProperty = DependencyProperty.Register("IconHover", typeof(ImageSource), typeof(ToolBoxButton), new UIPropertyMetadata(null));

        public ImageSource IconDefault
        {
            get { return (ImageSource)GetValue(IconDefaultProperty); }
            set { SetValue(IconDefaultProperty, value); }
        }

        public ImageSource IconHover
        {
            get { return (ImageSource)GetValue(IconHoverProperty); }
            set { SetValue(IconHoverProperty, value); }
        }

        static ToolBoxButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBoxButton), new FrameworkPropertyMetadata(typeof(ToolBoxButton)));
        }
    }
}
