/*
 * Lets XAML bind a command to a RadTabControl's ItemReordered event through an attached property.
 * Setting the property hooks the control's event. On each reorder, the command currently set runs,
 * if there is one, with the event's RoutedEventArgs as its parameter.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace SELVEVIK.Controls.Themes.Telerik
{
    public class RadTabControlExtensions : DependencyObject
    {
        /// <summary>
        /// The default is null. The callback runs on every change, including clearing the property,
        /// and the handler stays attached after the property is cleared.
        /// </summary>
        public static readonly DependencyProperty ReorderedCommandProperty =
          DependencyProperty.RegisterAttached("ReorderedCommand",
                                  typeof(ICommand),
                                  typeof(RadTabControlExtensions),
                                  new FrameworkPropertyMetadata(null, PropertyChangedCallback));


        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The cast throws for any owner that is not a RadTabControl, so the property works
            // only on tab controls.
            var radTabControl = (RadTabControl)d;
            // One handler per control, which reads the control's current command, so a replaced
            // or cleared command is never run.
            radTabControl.ItemReordered -= OnItemReordered;
            radTabControl.ItemReordered += OnItemReordered;
        }

        private static void OnItemReordered(object sender, RoutedEventArgs e)
        {
            var command = GetReorderedCommand((RadTabControl)sender);
            if (command != null)
            {
                command.Execute(e);
            }
        }

        public static void SetReorderedCommand(RadTabControl element, ICommand value)
        {
            element.SetValue(ReorderedCommandProperty, value);
        }

        public static ICommand GetReorderedCommand(RadTabControl element)
        {
            return (ICommand)element.GetValue(ReorderedCommandProperty);
        }
    }
}
