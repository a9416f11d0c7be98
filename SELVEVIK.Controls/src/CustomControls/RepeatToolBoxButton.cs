/*
 * A RepeatButton, which raises Click repeatedly while held down, with a default icon and a hover
 * icon stored as dependency properties so a style or template can bind to them. The static
 * constructor points DefaultStyleKey at this type, so WPF looks up a style keyed by
 * RepeatToolBoxButton instead of using the plain RepeatButton style.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SELVEVIK.Controls.CustomControls
{
    public class RepeatToolBoxButton : RepeatButton
    {
        public static readonly DependencyProperty IconDefaultProperty = DependencyProperty.Register("IconDefault", typeof(ImageSource), typeof(RepeatToolBoxButton), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IconHoverProperty = DependencyProperty.Register("IconHover", typeof(ImageSource), typeof(RepeatToolBoxButton), new UIPropertyMetadata(null));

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

        static RepeatToolBoxButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RepeatToolBoxButton), new FrameworkPropertyMetadata(typeof(RepeatToolBoxButton)));
        }
    }
}
