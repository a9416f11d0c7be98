// Stands in for Telerik UI for WPF's drag and drop (Telerik.Windows.DragDrop): the members 003 uses, on WPF's own drag and drop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public interface IDragPayload
    {
        void SetData(object data);
    }

    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        public object Data { get; set; }
        public DragDropEffects AllowedEffects { get; set; }
        /// <summary>Not shown by the stand-in: WPF's drag and drop has no drag visual.</summary>
        public object DragVisual { get; set; }
    }

    public class DragEventArgs : RadRoutedEventArgs
    {
        internal DragEventArgs(System.Windows.DragEventArgs e) : base(e.RoutedEvent, e.OriginalSource)
        {
            this.Data = e.Data;
            this.Effects = e.Effects;
        }

        public object Data { get; private set; }
        public DragDropEffects Effects { get; set; }
    }

    public static class DragDropPayloadManager
    {
        /// <summary>
        /// The dataProvider argument is ignored here, whereas Telerik's GeneratePayload uses the
        /// converter it is given to offer the data in further formats.
        /// </summary>
        public static IDragPayload GeneratePayload(object dataProvider) { return new Behaviors.DragDropPayload(); }

        /// <summary>
        /// The first object of the given type held by the drag data, or null.
        /// </summary>
        public static object GetDataFromObject(object data, Type type)
        {
            var dataObject = data as IDataObject;
            return dataObject == null ? null : dataObject.GetFormats().Select(format => dataObject.GetData(format)).FirstOrDefault(type.IsInstanceOfType);
        }
    }

    /// <summary>
    /// Starts a WPF drag once the mouse moves the system drag distance with the left button down, and
    /// hands WPF's DragOver and Drop on to the handlers.
    /// </summary>
    public static class DragDropManager
    {
        private static readonly Dictionary<Tuple<DependencyObject, Delegate>, Action> Removers = new Dictionary<Tuple<DependencyObject, Delegate>, Action>();

        public static void AddDragInitializeHandler(DependencyObject element, EventHandler<DragInitializeEventArgs> handler)
        {
            var target = (UIElement)element;
            Point? start = null;
            Add(target, handler, UIElement.PreviewMouseLeftButtonDownEvent, (MouseButtonEventHandler)((s, e) => start = e.GetPosition(target)));
            Add(target, handler, UIElement.PreviewMouseMoveEvent, (MouseEventHandler)((s, e) =>
            {
                if (start == null || e.LeftButton != MouseButtonState.Pressed)
                {
                    start = null;
                    return;
                }
                Vector moved = e.GetPosition(target) - start.Value;
                if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance) return;
                start = null;
                var args = new DragInitializeEventArgs();
                handler(target, args);
                var data = (args.Data as Behaviors.DragDropPayload)?.Data ?? args.Data;
                if (data != null) System.Windows.DragDrop.DoDragDrop(target, data, args.AllowedEffects);
            }));
        }

        public static void AddDropHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { AddDragHandler(element, handler, UIElement.DropEvent); }

        public static void AddDragOverHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { AddDragHandler(element, handler, UIElement.DragOverEvent); }

        public static void RemoveDragInitializeHandler(DependencyObject element, EventHandler<DragInitializeEventArgs> handler) { Remove(element, handler); }

        public static void RemoveDropHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { Remove(element, handler); }

        public static void RemoveDragOverHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { Remove(element, handler); }

        private static void AddDragHandler(DependencyObject element, EventHandler<DragEventArgs> handler, RoutedEvent routedEvent)
        {
            var target = (UIElement)element;
            target.AllowDrop = true;
            Add(target, handler, routedEvent, (System.Windows.DragEventHandler)((s, e) =>
            {
                var args = new DragEventArgs(e);
                handler(target, args);
                e.Effects = args.Effects;
                e.Handled = args.Handled;
            }));
        }

        private static void Add(UIElement target, Delegate handler, RoutedEvent routedEvent, Delegate wrapper)
        {
            var key = Tuple.Create((DependencyObject)target, handler);
            target.AddHandler(routedEvent, wrapper);
            Removers.TryGetValue(key, out Action remove);
            Removers[key] = remove + (() => target.RemoveHandler(routedEvent, wrapper));
        }

        /// <summary>
        /// Every wrapper added for this element and handler is removed, whatever its event, so
        /// RemoveDropHandler also takes away a DragOver registration of the same handler; Telerik
        /// removes only the handler of the named event.
        /// </summary>
        private static void Remove(DependencyObject element, Delegate handler)
        {
            var key = Tuple.Create(element, handler);
            if (Removers.TryGetValue(key, out Action remove))
            {
                Removers.Remove(key);
                remove();
            }
        }
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>
    /// The payload GeneratePayload hands out; the drag carries the object set into it.
    /// </summary>
    public class DragDropPayload : IDragPayload
    {
        internal object Data { get; private set; }

        public void SetData(object data) { this.Data = data; }
    }
}
