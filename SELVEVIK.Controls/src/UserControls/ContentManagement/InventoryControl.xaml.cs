/*
 * A WPF control that lists inventory items as InventoryItemControl children, shows the focused
 * item's metadata and previews its media with play, pause, stop and a seek slider. Controller
 * events add or remove item controls, clear the selection when a project is created or loaded, and
 * stop playback. A 200 ms DispatcherTimer copies the media position into the elapsed-time
 * properties and the slider. The slider drag handlers and the timer share isSeeking, so the timer
 * does not overwrite the slider mid-drag. Removing content that playlists still use first asks for
 * confirmation, then removes the matching playlist items and then the content.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using SELVEVIK.Common;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.ContentManagement
{
    public partial class InventoryControl : IDisposable
    {
        /// <summary>
        /// Dependency property so XAML can bind to the preview position; the timer rewrites it on
        /// every tick.
        /// </summary>
        public static readonly DependencyProperty ElapsedPreviewTimeProperty =
            DependencyProperty.Register("ElapsedPreviewTime", typeof(TimeSpan), typeof(InventoryControl),
                                        new UIPropertyMetadata(TimeSpan.Zero));

        /// <summary>
        /// Whole hours of the elapsed time, kept apart from the TimeSpan; for example 1 h 30 min
        /// gives 1.
        /// </summary>
        public static readonly DependencyProperty ElapsedPreviewTimeTotalHoursProperty =
            DependencyProperty.Register("ElapsedPreviewTimeTotalHours", typeof(int), typeof(InventoryControl),
                                        new UIPropertyMetadata(0));

        /// <summary>
        /// In milliseconds, so the position is polled five times a second.
        /// </summary>
        private const double PositionCheckInterval = 200.0;

        private readonly DispatcherTimer positionCheckTimer;
        /// <summary>
        /// True from the slider thumb's DragStarted until DragCompleted; while set, the timer
        /// follows the slider instead of the media.
        /// </summary>
        private bool isSeeking;
        /// <summary>
        /// Set by Pause and cleared by Play and Stop; while true, Play skips StopMedia, so playback
        /// resumes where it was paused instead of restarting.
        /// </summary>
        private bool isPaused;
        /// <summary>
        /// Last item whose control got focus; cleared on project create or load, and Play does
        /// nothing while it is null.
        /// </summary>
        private InventoryItem selectedInventoryItem;

        public TimeSpan ElapsedPreviewTime
        {
            get { return (TimeSpan)GetValue(ElapsedPreviewTimeProperty); }
            set { SetValue(ElapsedPreviewTimeProperty, value); }
        }

        public int ElapsedPreviewTimeTotalHours
        {
            get { return (int)GetValue(ElapsedPreviewTimeTotalHoursProperty); }
            set { SetValue(ElapsedPreviewTimeTotalHoursProperty, value); }
        }

        public InventoryControl()
        {
            InitializeComponent();

            // In the designer it returns before subscribing to the controller and creating the
            // timer, so positionCheckTimer stays null there.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // These handlers are attached to the controller singleton; Dispose is the only place
            // here that calls the unsubscribe helper.
            MainController.Instance.InventoryItemAddedSuccesfully += OnInventoryItemAddedSuccesfully;
            MainController.Instance.InventoryItemRemoved += OnInventoryItemRemoved;
            MainController.Instance.InventoryItemRemovedIsInUse += OnInventoryItemRemovedIsInUse;
            MainController.Instance.ProjectCreating += OnProjectCreating;
            MainController.Instance.ProjectLoaded += OnProjectLoaded;
            MainController.Instance.InventoryItemChangeNotSuccesfullBecauseNoEqualContent += OnInventoryItemChangeNotSuccesfullBecauseNoEqualContent;
            MainController.Instance.StopPlayingInventoryItem += OnStopPlayingInventoryItem;

            isSeeking = false;
            isPaused = false;

            // The timer runs for the control's whole lifetime, playing or not; DispatcherTimer
            // ticks on the UI thread, so the handler may touch controls directly.
            positionCheckTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(PositionCheckInterval) };
            positionCheckTimer.Tick += OnPositionCheckTimerTick;
            positionCheckTimer.Start();

            // Needs the slider's template, which is why that method applies it first.
            SubscribeToSeekingToSpecificPositionOnClickingTrack();
        }

        private void OnStopPlayingInventoryItem(object sender, EventArgs e)
        {
            StopMedia();
        }

        private void OnInventoryItemChangeNotSuccesfullBecauseNoEqualContent(object sender, EventArgs e)
        {
            MessageBox.Show("The duration does not meet the minimum requirements.", "Invalid inventory item selected", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void OnProjectCreating(object sender, EventArgs e)
        {
            StopMedia();
            selectedInventoryItem = null;
            // A null DataContext empties the metadata panel.
            inventoryMetaData.DataContext = selectedInventoryItem;
        }

        private void OnProjectLoaded(object sender, EventArgs e)
        {
            StopMedia();
            selectedInventoryItem = null;
            inventoryMetaData.DataContext = selectedInventoryItem;
        }

        /// <summary>
        /// Static, because it works only from the event args and the controller singleton.
        /// </summary>
        private static void OnInventoryItemRemovedIsInUse(object sender, InventoryItemRemovedIsInUseEventArgs e)
        {
            var text = new StringBuilder();
            text.Append("Are you sure to remove the content that is being used in the playlists from the content library?");
            text.Append(Environment.NewLine);

            // Add only the first 3 playlists where the inventory item is used.
            // In case of more than 3, just add "And x more." at the end.
            int count = e.Playlists.Count;
            // With 5 playlists, the first 3 names are listed and the text ends with "and 2 more.".
            int amountMore = 0;

            if (count > 3)
            {
                amountMore = count - 3;
                count = 3;
            }
            text.Append(Environment.NewLine);
            text.Append("Content is being used in: ");

            for (int i = 0; i < count; i++)
            {
                text.Append(Environment.NewLine);
                text.Append("   " + e.Playlists[i].Name);
            }

            if (amountMore > 0)
            {
                text.Append(Environment.NewLine);
                text.AppendFormat("   and {0} more.", amountMore);
            }

            text.Append(Environment.NewLine);
            text.Append(Environment.NewLine);
            text.Append("Please check the fade options in the related playlists after removing the content.");

            MessageBoxResult result = MessageBox.Show(Application.Current.MainWindow, text.ToString(),
                                                      "Content is being used in playlist(s)",
                                                      MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            // No is the default button, and any answer but Yes leaves the playlists and the
            // library unchanged.
            if (MessageBoxResult.Yes != result)
            {
                return;
            }
            
            // The playlist items that play this content go first, then the content itself.
            foreach ( PlaylistItem item in e.Playlists.SelectMany(playlist => playlist.Items).Where(item => item.Location == e.InventoryItem.Location) )
            {
                // Playlist items are matched on Location, not Id, and come from every playlist in
                // the event, not only the three named above.
                MainController.Instance.RemovePlaylistItem(item);
            }
            MainController.Instance.RemoveInventoryItem(e.InventoryItem);
            
        }

        private void OnPositionCheckTimerTick(object sender, EventArgs e)
        {
            // Position is read even with no media open; without a known duration the slider is
            // disabled below.
            ElapsedPreviewTime = inventoryPreviewMediaElement.Position;
            ElapsedPreviewTimeTotalHours = (int)Math.Floor(ElapsedPreviewTime.TotalHours);

            // NaturalDuration has no TimeSpan until the media has opened. Example: a 90 s clip
            // playing at 30 s gives Maximum 90 and Value 30.
            if (inventoryPreviewMediaElement.NaturalDuration.HasTimeSpan)
            {
                inventoryPreviewSlider.IsEnabled = true;
                inventoryPreviewSlider.Maximum = inventoryPreviewMediaElement.NaturalDuration.TimeSpan.TotalSeconds;

                if (!isSeeking)
                {
                    inventoryPreviewSlider.Value = ElapsedPreviewTime.TotalSeconds;
                }
                else
                {
                    // During a drag, the shown time follows the thumb, so the label shows the
                    // target. Example: a value of 3725 s shows 1:02:05 with hours 1.
                    ElapsedPreviewTime = TimeSpan.FromSeconds(inventoryPreviewSlider.Value);
                    ElapsedPreviewTimeTotalHours = (int)ElapsedPreviewTime.TotalHours;
                }
            }
            else
            {
                inventoryPreviewSlider.IsEnabled = false;
                inventoryPreviewSlider.Value = 0;
            }
        }

        private void OnSeekDragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (inventoryPreviewMediaElement != null)
            {
                // The seek is applied once, when the drag ends, not on every move.
                inventoryPreviewMediaElement.Position = TimeSpan.FromSeconds(inventoryPreviewSlider.Value);
            }
            isSeeking = false;
        }

        private void OnSeekDragStarted(object sender, DragStartedEventArgs e)
        {
            isSeeking = true;
        }

        private void OnInventoryItemRemoved(object sender, InventoryItemRemovedEventArgs e)
        {
            bool found = false;
            int i;
            // The loop still increments i after the match, so i ends one past the matching index.
            // Example: a match at index 2 leaves i at 3, hence RemoveAt(i - 1).
            for (i = 0; !found && i < itemList.Children.Count; i++)
            {
                var icon = itemList.Children[i] as InventoryItemControl;
                if( icon != null )
                {
                    // Controls are matched by item Id, not by reference.
                    found = icon.InventoryItem.Id == e.InventoryItem.Id;
                    if (found)
                    {
                        // The control's handlers are detached before it leaves the list.
                        icon.Unsubscribe();
                        icon.GotFocus -= OnInventoryItemGotFocus;
                    }
                }
            }
            
            // If no child matches, the list is left unchanged.
            if (!found)
                return;
            
            itemList.Children.RemoveAt(i - 1);

            // Focusing the first remaining child raises its GotFocus, which makes it the selected
            // item and shows its metadata.
            if (itemList.Children.Count > 0)
                itemList.Children[0].Focus();
        }

        private void OnInventoryItemAddedSuccesfully(object sender, InventoryItemAddedEventArg e)
        {
            var inventoryItemControl = new InventoryItemControl { InventoryItem = e.Item };
            // Focus is how an item becomes selected; see OnInventoryItemGotFocus.
            inventoryItemControl.GotFocus += OnInventoryItemGotFocus;
            itemList.Children.Add(inventoryItemControl);
        }

        private void OnInventoryItemGotFocus(object sender, RoutedEventArgs e)
        {
            // Clearing first makes the bindings re-evaluate even when the same item gets focus
            // again.
            inventoryMetaData.DataContext = null;
            selectedInventoryItem = ((InventoryItemControl)sender).InventoryItem;
            inventoryMetaData.DataContext = selectedInventoryItem;
        }

        private void StopMedia()
        {
            inventoryPreviewMediaElement.Stop();
            // Close releases the media as well as stopping it, so the next Play starts from the
            // beginning.
            inventoryPreviewMediaElement.Close();
        }

        public void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
        }
        private void OnPlayInventoryPreviewClick(object sender, RoutedEventArgs e)
        {
            // Unless paused, the media is stopped and closed first, even when no item is selected.
            if (!isPaused)
            {
                StopMedia();
            }
            if (selectedInventoryItem == null)
            {
                return;
            }
            inventoryPreviewMediaElement.Play();
            isPaused = false;
        }

        private void OnPauseInventoryPreviewClick(object sender, RoutedEventArgs e)
        {
            inventoryPreviewMediaElement.Pause();
            isPaused = true;
        }

        private void OnStopInventoryPreviewClick(object sender, RoutedEventArgs e)
        {
            StopMedia();
            isPaused = false;
        }

        /// <summary>
        /// Subscribe to the Thumb MouseEnter event that will be used when holding the leftmouse button and dragging the mosue over the track, using the Thumb as our cursor.
        /// </summary>
        private void SubscribeToSeekingToSpecificPositionOnClickingTrack()
        {
            // Forces the template to be built in the constructor, before the control is loaded, so
            // that FindName can find PART_Track.
            inventoryPreviewSlider.ApplyTemplate();

            var track = (Track)inventoryPreviewSlider.Template.FindName("PART_Track", inventoryPreviewSlider);
            var seekThumb = track.Thumb;
            seekThumb.MouseEnter += OnSeekThumbMouseEnter;
        }

        private void OnSeekThumbMouseEnter(object sender, MouseEventArgs e)
        {
            // Acts only when the cursor enters the thumb with the left button held and nothing
            // holding mouse capture; a normal thumb drag captures the mouse and is handled by the
            // drag handlers instead.
            if (e.LeftButton != MouseButtonState.Pressed || e.MouseDevice.Captured != null)
                return;

            if (inventoryPreviewMediaElement != null)
            {
                inventoryPreviewMediaElement.Position = TimeSpan.FromSeconds(inventoryPreviewSlider.Value);
            }
        }

        private void OnRemoveInventoryItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Takes the item control that currently has focus; if none has focus, nothing is
            // removed. The list itself changes only when the controller raises
            // InventoryItemRemoved.
            var selectedInventoryItemControl = itemList.Children.OfType<InventoryItemControl>().Where(inventoryItemControl => inventoryItemControl.IsFocused).FirstOrDefault();
            if( selectedInventoryItemControl != null )
                MainController.Instance.RemoveInventoryItem(selectedInventoryItemControl.InventoryItem);

        }
    }
}
