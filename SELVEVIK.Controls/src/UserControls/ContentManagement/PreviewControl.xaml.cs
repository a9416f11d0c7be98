/*
 * Hosts a media player on an ink canvas to preview the current playlist, and keeps its position,
 * size, seek slider and preview checkbox in step with the app-wide MainController. Events from the
 * controller for selection, wall offset, duration and preview mode are applied to this control's
 * visuals. Canvas drags and resizes, button clicks and mode toggles are not applied locally; they
 * are sent back to the controller as calls. currentPlayList, set by selection or start-of-play
 * events, decides which wall-offset and duration events are applied. isSeeking makes a slider drag
 * by the user win over position updates from the player.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using AutoMapper;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Models;
using Size = System.Windows.Size;

namespace SELVEVIK.Controls.UserControls.ContentManagement
{
    public partial class PreviewControl : UserControl
    {
        #region public properties

        public TimeSpan PlaylistDuration
        {
            get { return (TimeSpan)GetValue(PlaylistDurationProperty); }
            set { SetValue(PlaylistDurationProperty, value); }
        }

        /// <summary>
        /// Dependency properties, so XAML can bind to the duration and the playback position; all
        /// of them default to zero.
        /// </summary>
        public static readonly DependencyProperty PlaylistDurationProperty =
            DependencyProperty.Register("PlaylistDuration", typeof(TimeSpan), typeof(PreviewControl), new UIPropertyMetadata(TimeSpan.Zero));

        public static readonly DependencyProperty PositionInPlaylistProperty =
            DependencyProperty.Register("PositionInPlaylist", typeof(TimeSpan), typeof(PreviewControl), new UIPropertyMetadata(TimeSpan.Zero));

        /// <summary>
        /// Holds the whole hours of the duration. Unlike TimeSpan.Hours it does not wrap at 24, so
        /// 27.5 hours gives 27.
        /// </summary>
        public static readonly DependencyProperty PlaylistDurationTotalHoursProperty =
            DependencyProperty.Register("PlaylistDurationTotalHours", typeof(int), typeof(PreviewControl), new UIPropertyMetadata(0));

        public int PlaylistDurationTotalHours
        {
            get { return (int)GetValue(PlaylistDurationTotalHoursProperty); }
            set { SetValue(PlaylistDurationTotalHoursProperty, value); }
        }

        public TimeSpan PositionInPlaylist
        {
            get { return (TimeSpan)GetValue(PositionInPlaylistProperty); }
            set { SetValue(PositionInPlaylistProperty, value); }
        }

        #endregion   

        #region private fields
        
        /// <summary>
        /// Created in code by AddMediaPlayerToCanvas rather than in XAML; it stays null in design
        /// mode.
        /// </summary>
        private MediaPlayerControl mediaPlayer;

        /// <summary>
        /// Playlist shown in the preview. It is null until a selection or start-of-play event
        /// arrives, and the wall-offset handlers do nothing while it is null.
        /// </summary>
        private Playlist currentPlayList;

        /// <summary>
        /// True while the user drags the slider thumb, so position updates from the player do not
        /// move the slider under the pointer.
        /// </summary>
        private bool isSeeking;

        #endregion

        #region constructor/destructor
        
        public PreviewControl()
        {
            InitializeComponent();
            // In the designer the constructor stops after InitializeComponent, so no player is
            // created and no controller events are subscribed.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            isSeeking = false;

            // This runs before the controller subscriptions because the selection and
            // start-of-play handlers use mediaPlayer without a null check.
            AddMediaPlayerToCanvas();

            virtualCanvas.SelectionMoving += OnSelectionMoving;
            virtualCanvas.SelectionResizing += OnSelectionResizing;

            MainController.Instance.WallOffsetChanged += OnWallOffsetChanged;
            MainController.Instance.PlaylistSelectionChanged += OnPlaylistSelectionChanged;
            MainController.Instance.StartPlayingPreview += OnStartPlayingPreview;
            MainController.Instance.PreviewModeChanged += OnPreviewModeChanged;
            MainController.Instance.CumulativeDurationUpdate += OnCumulativeDurationUpdate;
            Loaded += OnPreviewControlLoaded;
            Unloaded += OnPreviewControlUnloaded;

            SubscribeToSeekingToSpecificPositionOnClickingTrack();
        }
        #endregion

        #region methods


        private void OnCumulativeDurationUpdate(object sender, CumulativeDurationUpdateEventArgs e)
        {
            // Updates for another playlist are ignored. While no playlist is current, an update
            // for any playlist is applied.
            if (currentPlayList != null && currentPlayList.Id != e.Playlist.Id)
            {
                return;
            }

            sliderSeek.Maximum = e.Playlist.TotalDuration.TotalSeconds;
            // A zero-length playlist disables seeking. For example, 90 minutes sets a slider
            // maximum of 5400 seconds and 1 whole hour.
            sliderSeek.IsEnabled = e.Playlist.TotalDuration != TimeSpan.Zero;
            PlaylistDuration = e.Playlist.TotalDuration;
            PlaylistDurationTotalHours = (int)Math.Floor(PlaylistDuration.TotalHours);
        }

        private void OnPreviewControlLoaded(object sender, RoutedEventArgs e)
        {
            virtualCanvas.Focus();
        }

        /// <summary>
        /// Unloading sets the app-wide preview mode to Disabled.
        /// </summary>
        private static void OnPreviewControlUnloaded(object sender, RoutedEventArgs e)
        {
            MainController.Instance.SetPreviewMode(PreviewMode.Disabled);
        }

        private void OnPreviewModeChanged(object sender, PreviewModeChangedEventArgs e)
        {
            // Clipping is on unless the mode is Disabled.
            clipGrid.ClipToBounds = e.PreviewMode != PreviewMode.Disabled;
            // Any mode other than Enabled clears the checkbox, although only Disabled turns
            // clipping off.
            checkPreview.IsChecked = e.PreviewMode == PreviewMode.Enabled;
        }

        private void OnStartPlayingPreview(object sender, StartPlayingPreviewEventArgs e)
        {
            mediaPlayer.Visibility = Visibility.Visible;
            // Unlike a selection change, starting playback only records the playlist; it does not
            // reposition the player or refresh the slider.
            currentPlayList = e.Playlist;
        }

        private void OnPlaylistSelectionChanged(object sender, PlaylistSelectionChangedEventArgs e)
        {
            mediaPlayer.Visibility = Visibility.Visible;
            
            currentPlayList = e.Playlist;
            // Places and sizes the player from the offset carried with the selection, in canvas
            // units.
            InkCanvas.SetLeft(mediaPlayer, e.WallOffset.Offset.X);
            InkCanvas.SetTop(mediaPlayer, e.WallOffset.Offset.Y);
            mediaPlayer.Width = e.WallOffset.Size.Width;
            mediaPlayer.Height = e.WallOffset.Size.Height;
            UpdateSliderSeek(e.Playlist);
        }

        /// <summary>
        /// Performs the same steps as OnCumulativeDurationUpdate, but without its playlist filter.
        /// </summary>
        private void UpdateSliderSeek(Playlist playlist)
        {
            sliderSeek.Maximum = playlist.TotalDuration.TotalSeconds;
            sliderSeek.IsEnabled = playlist.TotalDuration != TimeSpan.Zero;
            PlaylistDuration = playlist.TotalDuration;
            PlaylistDurationTotalHours = (int)Math.Floor(PlaylistDuration.TotalHours);
        }

        private void OnSelectionResizing(object sender, InkCanvasSelectionEditingEventArgs e)
        {
            // Cancelling stops the ink canvas from applying the edit itself. The player only moves
            // when OnWallOffsetChanged applies an offset for the current playlist.
            e.Cancel = true;
            UpdateWalloffset(e.NewRectangle);
        }

        private void OnSelectionMoving(object sender, InkCanvasSelectionEditingEventArgs e)
        {
            e.Cancel = true;
            UpdateWalloffset(e.NewRectangle);
        }

        private void OnWallOffsetChanged(object sender, WallOffsetChangedEventArgs e)
        {
           
            if (currentPlayList == null)
            {
                return;
            }

            // Offsets that belong to other playlists are ignored.
            if (e.WallOffset.PlaylistId != currentPlayList.Id)
            {
                return;
            }

            InkCanvas.SetLeft(mediaPlayer, e.WallOffset.Offset.X);
            InkCanvas.SetTop(mediaPlayer, e.WallOffset.Offset.Y);
            mediaPlayer.Width = e.WallOffset.Size.Width;
            mediaPlayer.Height = e.WallOffset.Size.Height;
        }

        private void UpdateWalloffset(Rect newRectangle)
        {
            if (currentPlayList == null)
            {
                return;
            }

            // Only the position and size are sent. For example, a rectangle at (100, 50) of
            // 640x360 becomes Offset (100, 50) and Size 640x360, tagged with the current
            // playlist's id.
            var vector = new Vector { X = newRectangle.X, Y = newRectangle.Y };
            var size = newRectangle.Size;

            var wallOffset = new WallOffset { PlaylistId = currentPlayList.Id, Offset = vector, Size = size };

            MainController.Instance.SetWallOffset(wallOffset);

        }

        private void AddMediaPlayerToCanvas()
        {
            mediaPlayer = new MediaPlayerControl { Visibility = Visibility.Hidden };
            mediaPlayer.MediaPlayerControlPositionChanged += OnMediaPlayerPositionChanged;
            mediaPlayer.MouseDoubleClick += OnMediaPlayerMouseDoubleClick;
            virtualCanvas.Children.Add(mediaPlayer);           
        }

        private void OnMediaPlayerMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Sends an offset that carries only the current playlist's id, leaving its position
            // and size at their defaults.
            MainController.Instance.AutoSizeVirtualFrame(new WallOffset { PlaylistId = currentPlayList.Id });
        }

        private void OnVirtualCanvasPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Delete as handled in the tunnelling phase keeps the canvas's own key
            // handling from receiving it.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }

        private void OnBtnPlayClick(object sender, RoutedEventArgs e)
        {
            // The transport buttons only forward to the controller and change no local state.
            MainController.Instance.PlayPreview();
        }

        private void OnBtnPauseClick(object sender, RoutedEventArgs e)
        {
            MainController.Instance.PausePreview();
        }

        private void OnBtnStopClick(object sender, RoutedEventArgs e)
        {
            MainController.Instance.StopPreview();
        }

        private void OnBtnNextPlaylistClick(object sender, RoutedEventArgs e)
        {
            MainController.Instance.PlayNextPlaylist();
        }

        private void OnBtnPreviousPlaylistClick(object sender, RoutedEventArgs e)
        {
            MainController.Instance.PlayPreviousPlaylist();
        }

        private void OnSeekDragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The seek uses the slider's final value. isSeeking is cleared afterwards so that
            // player updates move the slider again.
            SeekToPosition();
            isSeeking = false;
        }

        private void SeekToPosition()
        {
            if (mediaPlayer != null)
            {
                // The slider value is in seconds, matching its Maximum, which is set from
                // TotalSeconds.
                mediaPlayer.SeekToPosition(sliderSeek.Value);
            }

            PositionInPlaylist = TimeSpan.FromSeconds(sliderSeek.Value);
        }


        private void OnSeekDragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            isSeeking = true;
        }


        private void OnMediaPlayerPositionChanged(object sender, MediaPlayerControlPositionChangedEventArgs e)
        {
            if (!isSeeking)
            {
                sliderSeek.Value = e.PositionInSeconds;
            }
            // The position is read back from the slider, so during a drag it reflects the thumb
            // rather than the player.
            PositionInPlaylist = TimeSpan.FromSeconds(sliderSeek.Value);
        }

        private void OnPreviewOff(object sender, RoutedEventArgs e)
        {
            MainController.Instance.SetPreviewMode(PreviewMode.Disabled);
        }

        private void OnPreviewOn(object sender, RoutedEventArgs e)
        {
            MainController.Instance.SetPreviewMode(PreviewMode.Enabled);
        }

        private void SubscribeToSeekingToSpecificPositionOnClickingTrack()
        {
            sliderSeek.ApplyTemplate();
            // The track is found by its template part name. ApplyTemplate first makes sure the
            // template exists even though the control is not yet loaded.
            var track = (System.Windows.Controls.Primitives.Track) sliderSeek.Template.FindName("PART_Track", sliderSeek);
            var thumb = track.Thumb;
            thumb.MouseEnter += OnSeekThumbMouseEnter;
        }

        private void OnSeekThumbMouseEnter(object sender, MouseEventArgs e)
        {
            // A thumb drag holds mouse capture, so a drag is excluded here and its seek is left to
            // OnSeekDragCompleted. Otherwise, entering the thumb with the left button pressed
            // seeks to the slider's current value.
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                SeekToPosition();
            }
        }

        #endregion
    }


}
