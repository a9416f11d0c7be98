/*
 * A playlist item control that, on each drag-over, tells its ancestors which horizontal half of it
 * the pointer is in by raising one of two bubbling routed events. The pointer's side is checked
 * against half the control's width.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELVEVIK.Controls.UserControls.ContentManagement.Playlists
{
    public partial class PlaylistItemView : UserControl
    {
        /// <summary>
        /// Both events bubble, so a container can handle them for all its items with one handler.
        /// </summary>
        public static readonly RoutedEvent DragOverLeftEvent =
            EventManager.RegisterRoutedEvent("DragOverLeft", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof (PlaylistItemView));

        public static readonly RoutedEvent DragOverRightEvent =
            EventManager.RegisterRoutedEvent("DragOverRight", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PlaylistItemView));

        public event RoutedEventHandler DragOverLeft
        {
            add { AddHandler(DragOverLeftEvent, value); }
            remove { RemoveHandler(DragOverLeftEvent, value); }
        }

        public event RoutedEventHandler DragOverRight
        {
            add { AddHandler(DragOverRightEvent, value); }
            remove { RemoveHandler(DragOverRightEvent, value); }
        }

        public PlaylistItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Example: at width 200, X of 101 counts as right and X of exactly 100 as left.
        /// </summary>
        private bool IsOverRightSide(DragEventArgs e)
        {
            return e.GetPosition(this).X > ActualWidth / 2;
        }

        /// <summary>
        /// This runs on every drag-over notification while the pointer moves, so the events repeat
        /// rather than fire once.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            if (IsOverRightSide(e))
            {
                RaiseDragOverRightEvent();
                // Returning here means each drag-over raises exactly one of the two events.
                return;
            }

            RaiseDragOverLeftEvent();
        }

        private void RaiseDragOverLeftEvent()
        {
            var newEvent = new RoutedEventArgs(DragOverLeftEvent);
            RaiseEvent(newEvent);
        }

        private void RaiseDragOverRightEvent()
        {
            var newEvent = new RoutedEventArgs(DragOverRightEvent);
            RaiseEvent(newEvent);
        }
    }
}
