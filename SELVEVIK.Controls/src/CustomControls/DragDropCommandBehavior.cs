/*
 * Attached properties that let an element act as a Telerik drag source, a drop target, or both,
 * and route drops to a bound ICommand. Setting IsEnabled to true hooks the drag-initialize,
 * drag-over and drop handlers, and setting it to false removes them. A drag starts only when Data
 * is set; it carries that object in a payload and shows a faded snapshot of Thumbnail if one is
 * set. During drag-over and on drop, the target's Parameter and the Telerik event args are wrapped
 * together and passed to the command's CanExecute, which decides the shown effect and whether
 * Execute runs.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using System.Windows.Media;
using System.Windows.Shapes;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

namespace SELVEVIK.Controls.CustomControls
{
    public class DragDropCommandBehavior : DependencyObject
    {
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.RegisterAttached("Parameter", typeof(object), typeof(DragDropCommandBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(DragDropCommandBehavior), new PropertyMetadata(null));
        /// <summary>
        /// IsEnabled defaults to false because it is a bool. Its change callback is what subscribes
        /// the element, so the other properties do nothing until it becomes true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DragDropCommandBehavior), new PropertyMetadata(OnIsEnabledPropertyChanged));
        public static readonly DependencyProperty ThumbnailProperty = DependencyProperty.RegisterAttached("Thumbnail", typeof(UIElement), typeof(DragDropCommandBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty DataProperty = DependencyProperty.RegisterAttached("Data", typeof(object), typeof(DragDropCommandBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Handlers are attached to the element itself. The callback runs only when the value
        /// actually changes, so setting true repeatedly does not add the handlers twice, and false
        /// removes exactly what true added.
        /// </summary>
        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool isEnabled = (bool)e.NewValue;
            if (isEnabled)
            {
                DragDropManager.AddDragInitializeHandler(d, OnDragInitialize);

                DragDropManager.AddDropHandler(d, OnDrop);

                DragDropManager.AddDragOverHandler(d, OnDragOver);
            }
            else
            {
                DragDropManager.RemoveDragInitializeHandler(d, OnDragInitialize);

                DragDropManager.RemoveDropHandler(d, OnDrop);

                DragDropManager.RemoveDragOverHandler(d, OnDragOver);
            }
        }

        public static object GetParameter(DependencyObject obj)
        {
            return obj.GetValue(ParameterProperty);
        }

        public static void SetParameter(DependencyObject obj, object value)
        {
            obj.SetValue(ParameterProperty, value);
        }

        public static ICommand GetDropCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(DropCommandProperty);
        }

        public static void SetDropCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(DropCommandProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static object GetData(DependencyObject obj)
        {
            return obj.GetValue(DataProperty);
        }

        public static void SetData(DependencyObject obj, object value)
        {
            obj.SetValue(DataProperty, value);
        }

        public static UIElement GetThumbnail(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(ThumbnailProperty);
        }

        public static void SetThumbnail(DependencyObject obj, UIElement value)
        {
            obj.SetValue(ThumbnailProperty, value);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var data = GetDropDataWithParameter(sender, e);
            ICommand command = GetDropCommand((DependencyObject)sender);
            bool allowedToDrop = AllowedToDrop(command, data);
            // Copy matches the only effect that OnDragInitialize allows. None marks the target as
            // refusing the drop when no command is bound or CanExecute returns false.
            e.Effects = (allowedToDrop ? DragDropEffects.Copy : DragDropEffects.None);
        }

        private static void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            object data = GetData((DependencyObject) sender);
            // Elements without Data are not drag sources: no payload is created and the event args
            // are left untouched.
            if (data == null) return;

            SetThumbnailWhileDragging(sender, e);

            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(data);

            e.Data = payload;
            e.AllowedEffects = DragDropEffects.Copy;
        }

        private static void SetThumbnailWhileDragging(object sender, DragInitializeEventArgs e)
        {
            UIElement thumbnail = GetThumbnail((DependencyObject) sender);
            if (thumbnail != null)
            {
                e.DragVisual = CreateSnapShot(thumbnail);
            }
        }

        /// <summary>
        /// Builds a rectangle the size of the element's last rendered size, painted with a
        /// VisualBrush of the element at 60% opacity, so the drag visual mirrors the element's
        /// look.
        /// </summary>
        private static object CreateSnapShot(UIElement element)
        {
            var snapshot = new Rectangle
                {
                    Width = element.RenderSize.Width,
                    Height = element.RenderSize.Height,
                    Fill = new VisualBrush(element),
                    Opacity = 0.6
                };

            return snapshot;
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            var data = GetDropDataWithParameter(sender, e);
            ICommand command = GetDropCommand((DependencyObject)sender);
            // CanExecute is checked again at drop time instead of relying on the last drag-over
            // result. This also guards Execute against a null command.
            if (!AllowedToDrop(command, data)) return;

            command.Execute(data);
        }

        /// <summary>
        /// A new wrapper is built for each event, pairing the target's Parameter with the raw
        /// Telerik args so the command can read both the dragged data and the target's context.
        /// </summary>
        private static DragDropCommandEventArgs GetDropDataWithParameter(object sender, DragEventArgs e)
        {
            var parameter = GetParameter((DependencyObject)sender);

            var data = new DragDropCommandEventArgs {DragEventArgs = e, Parameter = parameter};
            return data;
        }

        /// <summary>
        /// A missing command counts as not allowed, so a target without DropCommand refuses every
        /// drop.
        /// </summary>
        private static bool AllowedToDrop(ICommand command, DragDropCommandEventArgs data)
        {
            var allowedToDrop = false;
            if (command != null)
            {
                allowedToDrop = command.CanExecute(data);
            }

            return allowedToDrop;
        }
    }
}
