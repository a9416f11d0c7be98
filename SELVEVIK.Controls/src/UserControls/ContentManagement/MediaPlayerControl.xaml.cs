/*
 * Previews an expanded playlist by showing one playing FadingMediaElement while a queue holds up
 * to two hidden, muted, paused elements for the items that follow, all stacked in
 * mediaContentGrid. MainController events drive start, stop, pause, continue, seek and project
 * reset. A DispatcherTimer polls the playing element and publishes the position across the whole
 * playlist through MediaPlayerControlPositionChanged. When an item ends, or its crossfade begins,
 * the head of the queue is started and the queue is topped up by one item. Preview mode Disabled
 * wraps the content grid in nested grids that carry pixelate and blur effects, and other modes
 * unwrap it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using SELVEVIK.Common;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controls.UserControls.Fading;
using SELVEVIK.Models;
using SELVEVIK.Shaders;
using KernelType = System.Windows.Media.Effects.KernelType;

namespace SELVEVIK.Controls.UserControls.ContentManagement
{
    /// <summary>
    /// Interaction logic for MediaPlayerControl.xaml
    /// </summary>
    public partial class MediaPlayerControl
    {
        #region variables
        /// <summary>
        /// Tick interval of the position timer, in milliseconds.
        /// </summary>
        private const double PositionCheckInterval = 200.0;
        /// <summary>
        /// Number of upcoming items kept preloaded: a session start fills indices current+1 through
        /// current+CacheSize, and each advance adds current+CacheSize.
        /// </summary>
        private const int CacheSize = 2;
        private readonly DispatcherTimer positionCheckTimer;
        private bool isPaused;
        private FadingMediaElement playingMediaElement;
        private Playlist playlist;
        /// <summary>
        /// Index of the item that playingMediaElement belongs to. A session starts one below the
        /// first item to play because PlayUpcomingMediaElementAndRefillCache increments it after
        /// dequeuing, so -1 means nothing has been dequeued yet.
        /// </summary>
        private int currentPlaylistItemIndex;
        private Queue<FadingMediaElement> cache;
        /// <summary>
        /// Offset inside the current item to report and to re-apply on continue, set after a seek
        /// to another item while paused; isDesiredPlayPositionSet marks it as pending.
        /// </summary>
        private TimeSpan desiredPlayPosition;
        private bool isDesiredPlayPositionSet;
        /// <summary>
        /// Smallest panel pitch per axis in 0..1 shader units, gathered while the panel effects are
        /// built and then used to size the three global pixelate passes.
        /// </summary>
        private Size smallestBlockSize;

        #endregion

        #region EventHandling
        /// <summary>
        /// Raised on each timer tick with the playlist-wide position in seconds, and with 0 when
        /// playback stops.
        /// </summary>
        public event EventHandler<MediaPlayerControlPositionChangedEventArgs>
            MediaPlayerControlPositionChanged;

        #endregion
        #region WallSimulationEffects
        /// <summary>
        /// Each InsertEffectIntoGridStack call wraps the current outermost grid, so the first grid
        /// inserted ends up innermost. The content is therefore pixelated at the smallest, medium
        /// and largest sizes, then by each panel effect, and the Gaussian blur is applied last.
        /// </summary>
        private void SetBlurringEffectForPanels(WallOffset wallOffset, WallData wallData)
        {
            if (wallData == null)
                return;
            if (wallOffset == null)
                return;

            // InsertEffectIntoGridStack takes Children[0] as the thing to wrap, so exactly one
            // child is required.
            if (previewEffectsGrid.Children.Count != 1)
                return;

            // The pixelate grids are inserted now to fix their place in the stack, but their
            // effects are assigned only after the panel loop has found the smallest pitch.
            Grid gridForSmallestPixelateEffect = new Grid();
            Grid gridForMediumPixelateEffect = new Grid();
            Grid gridForLargestPixelateEffect = new Grid();
            InsertEffectIntoGridStack(gridForSmallestPixelateEffect);
            InsertEffectIntoGridStack(gridForMediumPixelateEffect);
            InsertEffectIntoGridStack(gridForLargestPixelateEffect);

            // Starting at Double.MaxValue lets the first panel's pitch become the minimum.
            ResetSmallestBlockSize();

            foreach (WallPanel wallPanel in wallData.WallPanels)
            {
                Grid gridForPanel = new Grid();
                Point position = new Point(wallPanel.X, wallPanel.Y);
                // Shifts panel coordinates by the negated wall offset, so they are relative to the
                // previewed area: a panel at (100,50) with offset (20,10) lands at (80,40).
                position += (wallOffset.Offset*-1);
                Effect blurEffect = CreateBlurEffect(position, new Size(wallPanel.Width, wallPanel.Height), wallPanel.Pitch);
                gridForPanel.Effect = blurEffect;
                InsertEffectIntoGridStack(gridForPanel);
            }

            Grid gridForBlurEffect = new Grid
            {
                Effect = new BlurEffect
                {
                    KernelType = KernelType.Gaussian,
                    Radius = 20
                }
            };
            InsertEffectIntoGridStack(gridForBlurEffect);

            // Block sizes are 1/8, 1/4 and 1/2 of the smallest panel pitch: a smallest pitch of
            // 0.016 gives 0.002, 0.004 and 0.008.
            Effect effectOnSmallestPixels =
                CreatePixelateEffect(new Size(smallestBlockSize.Width/8, smallestBlockSize.Height/8));
            Effect effectOnMediumPixels =
                CreatePixelateEffect(new Size(smallestBlockSize.Width/4, smallestBlockSize.Height/4));
            Effect effectOnLargePixels =
                CreatePixelateEffect(new Size(smallestBlockSize.Width/2, smallestBlockSize.Height/2));

            gridForSmallestPixelateEffect.Effect = effectOnSmallestPixels;
            gridForMediumPixelateEffect.Effect = effectOnMediumPixels;
            gridForLargestPixelateEffect.Effect = effectOnLargePixels;
        }

        private void ResetSmallestBlockSize()
        {
            smallestBlockSize = new Size(Double.MaxValue, Double.MaxValue);
        }

        /// <summary>
        /// Each axis is minimised on its own, so the width and height may come from different
        /// panels.
        /// </summary>
        private void UpdateSmallestBlockSize(double blockSizeX, double blockSizeY)
        {
            if (smallestBlockSize.Width > blockSizeX)
                smallestBlockSize.Width = blockSizeX;
            if (smallestBlockSize.Height > blockSizeY)
                smallestBlockSize.Height = blockSizeY;
        }

        /// <summary>
        /// Converts a panel rectangle and pitch from control pixels into 0..1 texture coordinates
        /// by dividing by the control's Width and Height. With Width 800, X 200, panel width 100
        /// and pitch 4, Left is 0.25, Right is 0.375 and BrickSizeX is 0.005.
        /// </summary>
        private Effect CreateBlurEffect(Point position, Size size, double pitch)
        {
            // Create a new ShaderEffect instance
            var effect = new PixelateRectangleEffect2();

            var pixelWidth = 1.0 / Width;
            var pixelHeight = 1.0 / Height;

            var shaderLeft = position.X * pixelWidth;
            var shaderRight = (position.X + size.Width) * pixelWidth;
            var shaderTop = position.Y * pixelHeight;
            var shaderBottom = (position.Y + size.Height) * pixelHeight;

            var shaderPitchX = pitch * pixelWidth;
            var shaderPitchY = pitch * pixelHeight;

            UpdateSmallestBlockSize(shaderPitchX, shaderPitchY);

            effect.Right = shaderRight;
            effect.Left = shaderLeft;
            effect.Top = shaderTop;
            effect.Bottom = shaderBottom;
            effect.BrickSizeX = shaderPitchX;
            effect.BrickSizeY = shaderPitchY;

            return effect;
        }

        /// <summary>
        /// The child must be removed before it is added to insertedGrid because a WPF element can
        /// have only one visual parent. Afterwards insertedGrid is the sole child of
        /// previewEffectsGrid.
        /// </summary>
        private void InsertEffectIntoGridStack(Grid insertedGrid)
        {
            UIElement gridWithEffects = previewEffectsGrid.Children[0];
            previewEffectsGrid.Children.Remove(gridWithEffects);
            insertedGrid.Children.Add(gridWithEffects);
            previewEffectsGrid.Children.Add(insertedGrid);
        }

        /// <summary>
        /// Reverses SetBlurringEffectForPanels by pulling mediaContentGrid out of the nested
        /// wrappers and making it the sole child again. Nothing changes if there is not exactly one
        /// child or the content grid is not found.
        /// </summary>
        private void RemoveBlurringEffectForPanels()
        {
            if (previewEffectsGrid.Children.Count != 1)
                return;

            Grid foundMediaContentGrid = FindMediaContentGrid((Grid) previewEffectsGrid.Children[0]);
            if (foundMediaContentGrid == null)
                return;

            previewEffectsGrid.Children.Clear();
            previewEffectsGrid.Children.Add(foundMediaContentGrid);
        }

        private static Effect CreatePixelateEffect(Size blockSize)
        {
            var effect = new PixelateEffect();

            var shaderPitchX = blockSize.Width;
            var shaderPitchY = blockSize.Height;

            effect.BrickSizeX = shaderPitchX;
            effect.BrickSizeY = shaderPitchY;

            return effect;
        }

        private static Grid FindMediaContentGrid(Grid grid)
        {
            // The grid with the main content had the name mediaContentGrid.
            if (grid.Name == "mediaContentGrid")
                return grid;

            // Only grids are inserted within the effect grids, so if a
            // grids contains more than 1 child, then the grid with the
            // main content wouldn't be found anyway.
            if (grid.Children.Count != 1)
                return null;

            // The grid with the main content is therefor always inserted
            // within each effect grid. Recursively search the grid
            // containing the content grid first, and continue to remove
            // all grids, which now became redundant,
            var foundMediaContentGrid = FindMediaContentGrid((Grid) grid.Children[0]);
            // Clearing detaches the found grid from its innermost wrapper, which is what allows it
            // to be added back to previewEffectsGrid.
            grid.Children.Clear();
            return foundMediaContentGrid;
        }

        #endregion

        #region main player code
        /// <summary>
        /// Cache containing 2 queued items, which are the closest items to playingMediaElement.
        /// </summary>
        private Queue<FadingMediaElement> Cache
        {
            // Created lazily on first access.
            get { return cache ?? (cache = new Queue<FadingMediaElement>()); }
        }


        public MediaPlayerControl()
        {
            InitializeComponent();
            // In the designer the constructor stops here, so no controller events are subscribed
            // and positionCheckTimer stays null.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            MainController.Instance.StartPlayingPreview += OnStartPlayingPreview;
            MainController.Instance.StopPlayingPreview += OnStopPlayingPreview;
            MainController.Instance.PausePlayingPreview += OnPausePlayingPreview;
            MainController.Instance.ContinuePlayingPreview += OnContinuePlayingPreview;
            MainController.Instance.StartPlayingPlaylistItem += OnStartPlayingPlaylistItem;
            MainController.Instance.PreviewModeChanged += OnPreviewModeChanged;
            // Creating a project and loading a project both go through the same reset handler.
            MainController.Instance.ProjectCreating += OnNewProject;
            MainController.Instance.ProjectLoading += OnNewProject;

            // Created stopped. It is started when a play session starts and stopped in
            // StopCurrentPlayingVideo.
            this.positionCheckTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(PositionCheckInterval)};
            this.positionCheckTimer.Tick += this.OnPositionCheckTimerTick;

            this.isPaused = false;

            desiredPlayPosition = TimeSpan.Zero;
            isDesiredPlayPositionSet = false;
        }

        private void OnStartPlayingPlaylistItem(object sender, StartPlayingPlaylistItemEventArgs e)
        {
            SeekToPosition(e.SeekTimeInSeconds.TotalSeconds);
        }

        /// <summary>
        /// Stops playback and empties the cache, removes every media element from the grid, then
        /// tells the controller to stop the preview.
        /// </summary>
        private void OnNewProject(object sender, EventArgs e)
        {
            this.StopCurrentPlayingVideo();
            this.mediaContentGrid.Children.Clear();
            MainController.Instance.StopPreview();
        }

        /// <summary>
        /// Maps a playlist-wide time to an item and an offset inside it through
        /// SeekInExpandedPlaylist. It then either repositions the current element or rebuilds the
        /// session around the target item.
        /// </summary>
        public void SeekToPosition(double positionInSeconds)
        {
            if (playlist == null)
                return;

            TimeSpan desiredTimeInPlaylistItem;
            PlaylistItem seekedPlaylistItem;
            playlist.SeekInExpandedPlaylist(
                TimeSpan.FromSeconds(positionInSeconds),
                out seekedPlaylistItem,
                out desiredTimeInPlaylistItem);
            // A time that matches no item, or a session with nothing dequeued yet, stops every
            // element and reports the playlist as finished.
            if (seekedPlaylistItem == null || currentPlaylistItemIndex == -1)
            {
                foreach (FadingMediaElement fadingMediaElement in this.mediaContentGrid.Children)
                {
                    fadingMediaElement.StopMedia();
                }
                MainController.Instance.FinishedPlayingPlaylist();
                return;
            }

            PlaylistItem currentPlayingPlaylistItem = this.playlist.Items[this.currentPlaylistItemIndex];
            if (currentPlayingPlaylistItem == seekedPlaylistItem)
            {
                // Cached elements are stopped but stay in the queue.
                foreach (FadingMediaElement fadingMediaElement in this.mediaContentGrid.Children)
                {
                    if (fadingMediaElement != this.playingMediaElement)
                        fadingMediaElement.StopMedia();
                }

                this.playingMediaElement.Position = desiredTimeInPlaylistItem;
                this.playingMediaElement.ResetCrossfadeStatus();
            }
            else
            {
                int indexOfSeekedPlaylistItem =
                    this.playlist.Items.FindIndex(playlistItem => playlistItem.Id == seekedPlaylistItem.Id);
                if (indexOfSeekedPlaylistItem == -1)
                    return;
                // The session starts one index below the target because
                // PlayUpcomingMediaElementAndRefillCache increments after dequeuing. Seeking into
                // item 3 starts at 2, caches 3 and 4, dequeues 3, sets the index to 3 and caches
                // 5.
                this.StartPlayingSessionWithPlaylistItemIndexAndPosition(indexOfSeekedPlaylistItem - 1,
                    desiredTimeInPlaylistItem);
                // isPaused survives the restart, so the new element is paused right after being
                // positioned. The offset is kept only in that case, for the timer to report and
                // for continue to re-apply.
                isDesiredPlayPositionSet = isPaused;
                desiredPlayPosition = desiredTimeInPlaylistItem;
            }
        }

        private void OnPreviewModeChanged(object sender, PreviewModeChangedEventArgs e)
        {
            // Disabled applies the panel blur simulation, and every other mode removes it.
            switch (e.PreviewMode)
            {
                case PreviewMode.Disabled:
                    SetBlurringEffectForPanels(e.WallOffset, e.WallData);
                    break;
                default:
                    RemoveBlurringEffectForPanels();
                    break;
            }
        }

        private void OnPausePlayingPreview(object sender, EventArgs e)
        {
            this.PauseCurrentPlayingVideo();
        }

        private void OnStopPlayingPreview(object sender, EventArgs eventArgs)
        {
            this.StopCurrentPlayingVideo();
        }

        private void OnContinuePlayingPreview(object sender, EventArgs e)
        {
            this.ContinueCurrentPlayingVideo();
        }

        private void OnStartPlayingPreview(object sender, StartPlayingPreviewEventArgs e)
        {
            // The expanded playlist is stored, but the emptiness check below reads the incoming
            // one.
            this.playlist = Playlist.Expand(e.Playlist);
            this.isPaused = false;
            if (e.Playlist.Items.Count == 0)
            {
                this.mediaContentGrid.Children.Clear();
                return;
            }
            // Starting at -1 makes item 0 the first one dequeued.
            this.StartPlayingSessionWithPlaylistItemIndexAndPosition(-1, TimeSpan.Zero);
        }

        /// <summary>
        /// Order matters: the old session is stopped and its cache cleared first, then the grid is
        /// emptied, the index is set, CacheSize items are preloaded, the timer is started and the
        /// head of the cache is played.
        /// </summary>
        private void StartPlayingSessionWithPlaylistItemIndexAndPosition(int playlistItemToPlayIndex,
            TimeSpan startPlayTime)
        {
            this.StopCurrentPlayingVideo();
            this.mediaContentGrid.Children.Clear();
            this.currentPlaylistItemIndex = playlistItemToPlayIndex;

            for (int i = 1; i <= CacheSize; i++)
            {
                this.CacheMediaElementOnIndex(this.currentPlaylistItemIndex + i);
            }

            this.positionCheckTimer.Start();
            this.PlayUpcomingMediaElementAndRefillCache(startPlayTime);
        }

        /// <summary>
        /// Returns null past the last item, which is how the cache stops filling near the end of
        /// the playlist.
        /// </summary>
        private FadingMediaElement GetMediaElementFromPlaylistAndBufferOnScreen(int playlistItemIndex)
        {
            if (playlistItemIndex >= playlist.Items.Count)
                return null;

            PlaylistItem playlistItem = playlist.Items[playlistItemIndex];
            var fadingMediaElement = new FadingMediaElement
            {
                Source = new Uri(playlistItem.Location, UriKind.RelativeOrAbsolute),
                LoadedBehavior = MediaState.Manual,
                UnloadedBehavior = MediaState.Close,
                ScrubbingEnabled = true,
                IsMuted = true,
                Visibility = Visibility.Collapsed,
                Stretch = Stretch.Fill
            };

            SetCorrectFadingPropertiesOnFadingMediaElement(fadingMediaElement, playlistItem, playlistItemIndex);

            // Inserting at index 0 puts each new element behind the existing ones, so the playing
            // element draws above the upcoming ones.
            this.mediaContentGrid.Children.Insert(0, fadingMediaElement);

            fadingMediaElement.Pause();

            return fadingMediaElement;
        }

        /// <summary>
        /// Fade-in uses the item's own left block, or else the previous item's right crossfade, so
        /// both sides of a crossfade share one length. Fade-out works the same way with the item's
        /// right block or the next item's left crossfade. For example, item 1 right None and item 2
        /// left CrossFade of 2 s give item 1 a 2 s crossfading fade-out.
        /// </summary>
        private void SetCorrectFadingPropertiesOnFadingMediaElement(FadingMediaElement mediaElement,
            PlaylistItem playlistItem, int playlistItemIndex)
        {
            // En/Simple- Fade-in
            if (playlistItem.FadingBlockLeft.Type != FadeType.None)
            {
                mediaElement.FadeInDuration = playlistItem.FadingBlockLeft.Duration;
            }
            else if (playlistItemIndex - 1 >= 0)
            {
                // playlistItemIndex - 1 >= 0 --> playlistIndex != 0
                var previousPlaylistItem = playlist.Items[playlistItemIndex - 1];
                if (previousPlaylistItem.FadingBlockRight.Type == FadeType.CrossFade)
                {
                    mediaElement.FadeInDuration = previousPlaylistItem.FadingBlockRight.Duration;
                }
            }

            // En/Simple- Fade-out
            if (playlistItem.FadingBlockRight.Type != FadeType.None)
            {
                mediaElement.FadeOutDuration = playlistItem.FadingBlockRight.Duration;
                if (playlistItem.FadingBlockRight.Type == FadeType.CrossFade)
                {
                    mediaElement.IsFadeOutCrossfade = true;
                    // Crossfading elements notify the control when their fade-out starts, so the
                    // next element can start under them.
                    mediaElement.StartedCrossfade += OnStartedCrossfade;
                }
            }
            else if (playlistItemIndex + 1 < playlist.Items.Count)
            {
                // playlistItemIndex + 1 < playlist.Items.Count --> playlistIndex != playList.Items.Count -1
                var nextPlaylistItem = playlist.Items[playlistItemIndex + 1];
                if (nextPlaylistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                {
                    mediaElement.FadeOutDuration = nextPlaylistItem.FadingBlockLeft.Duration;
                    mediaElement.IsFadeOutCrossfade = true;
                    mediaElement.StartedCrossfade += OnStartedCrossfade;
                }
            }
        }

        private void OnStartedCrossfade(object sender, EventArgs e)
        {
            // The next element is always at the head of the cache; removing and then adding the
            // handler guarantees it is subscribed exactly once. Past the last item the cache is
            // empty, and the element just fades out.
            if (Cache.Count == 0)
                return;
            FadingMediaElement nextFadingMediaElement = Cache.Peek();
            nextFadingMediaElement.MediaEnded -= this.OnPlayingMediaEnded;
            nextFadingMediaElement.MediaEnded += this.OnPlayingMediaEnded;
            // The next element is shown and started while the current one is still fading out.
            nextFadingMediaElement.Visibility = Visibility.Visible;
            nextFadingMediaElement.PlayMedia();
        }

        /// <summary>
        /// Promotes the head of the cache to playing and preloads one more item. For example, with
        /// 0 playing and 1 and 2 cached, the end of 0 dequeues 1, sets the index to 1 and caches 3.
        /// </summary>
        private void PlayUpcomingMediaElementAndRefillCache(TimeSpan startPlayTime)
        {
            if (Cache.Count == 0)
            {
                // An empty cache means no item follows, so the playlist is reported as finished.
                MainController.Instance.FinishedPlayingPlaylist();
                return;
            }

            FadingMediaElement previousPlayingMediaElement = playingMediaElement;
            // The outgoing element is removed from the grid and stripped of its handlers before
            // the swap.
            this.mediaContentGrid.Children.Remove(previousPlayingMediaElement);
            if (previousPlayingMediaElement != null)
                Utilities.UnsubscribeAllEventHandlers(previousPlayingMediaElement);
            playingMediaElement = Cache.Dequeue();
            // An element already started by OnStartedCrossfade already has its MediaEnded handler
            // and its position, so it is neither restarted nor moved.
            if (!playingMediaElement.WasPlaying)
            {
                playingMediaElement.MediaEnded += this.OnPlayingMediaEnded;
                playingMediaElement.Visibility = Visibility.Visible;
                playingMediaElement.PlayMedia();
                playingMediaElement.Position = startPlayTime;
            }
            // A promotion while paused leaves the new element paused.
            if (isPaused)     
                playingMediaElement.Pause();

            this.currentPlaylistItemIndex++;
            this.CacheMediaElementOnIndex(this.currentPlaylistItemIndex + CacheSize);
        }

        /// <summary>
        /// Null results past the playlist end are skipped, so the queue shrinks near the end.
        /// </summary>
        private void CacheMediaElementOnIndex(int playlistItemIndex)
        {
            FadingMediaElement  fadingMediaElement = GetMediaElementFromPlaylistAndBufferOnScreen(playlistItemIndex);
            if (fadingMediaElement != null)
                Cache.Enqueue(fadingMediaElement);
        }

        private void OnPlayingMediaEnded(object sender, RoutedEventArgs e)
        {
            // Each following item starts from its beginning.
            this.PlayUpcomingMediaElementAndRefillCache(TimeSpan.Zero);
        }

        /// <summary>
        /// Stops the timer first, then stops and unsubscribes the playing element and every cached
        /// element, empties the cache and publishes position 0. The elements are left in the grid
        /// for callers to clear.
        /// </summary>
        private void StopCurrentPlayingVideo()
        {
            this.positionCheckTimer.Stop();
            if (playingMediaElement == null)
                return;
            playingMediaElement.StopMedia();
            Utilities.UnsubscribeAllEventHandlers(playingMediaElement);
            foreach (FadingMediaElement fadingMediaElement in this.Cache)
            {
                fadingMediaElement.StopMedia();
                Utilities.UnsubscribeAllEventHandlers(fadingMediaElement);
            }
            this.Cache.Clear();
            this.RaiseMediaPlayerControlPositionChangedEvent(new MediaPlayerControlPositionChangedEventArgs {PositionInSeconds = 0});
        }

        /// <summary>
        /// During a crossfade-out the head of the cache may already be fading in, so it is paused
        /// as well. Setting isPaused makes later promotions start paused.
        /// </summary>
        private void PauseCurrentPlayingVideo()
        {
            if (playingMediaElement == null)
                return;
            playingMediaElement.Pause();
            if (playingMediaElement.IsFadeOutCrossfade)
            {
                FadingMediaElement nextFadingMediaElement = Cache.Count > 0 ? Cache.Peek() : null;
                if (nextFadingMediaElement != null)
                    nextFadingMediaElement.Pause();
            }
            this.isPaused = true;
        }

        private void ContinueCurrentPlayingVideo()
        {
            if (playingMediaElement == null)
                return;
            playingMediaElement.Play();
            // Applies a seek made while paused and clears the pending flag, so the timer reads the
            // real position again.
            if (isDesiredPlayPositionSet)
            {
                playingMediaElement.Position = desiredPlayPosition;
                isDesiredPlayPositionSet = false;
            }

            if (playingMediaElement.IsFadeOutCrossfade)
            {
                FadingMediaElement nextFadingMediaElement = this.Cache.Count > 0 ? this.Cache.Peek() : null;

                // Only a cached element that had already started is resumed, so one that is merely
                // preloaded stays paused.
                if (nextFadingMediaElement != null && nextFadingMediaElement.WasPlaying)
                    nextFadingMediaElement.Play();
            }
            this.isPaused = false;
        }

        private void OnPositionCheckTimerTick(object sender, EventArgs e)
        {
            CalculatePlaylistPositionInSecondsAndPublishNewPosition();
        }

        /// <summary>
        /// The playlist position is the item's CumulativeDuration minus the time left in it. With
        /// items of 10 s and 20 s, the second has CumulativeDuration 30 s, so an offset of 5 s
        /// gives 30 − (20 − 5) = 15 s.
        /// </summary>
        private void CalculatePlaylistPositionInSecondsAndPublishNewPosition()
        {
            if (this.currentPlaylistItemIndex == -1)
                return;

            if (playingMediaElement == null)
                return;

            TimeSpan currentCorrectedPosition = playingMediaElement.Position;

            // While a seek made during a pause is pending, the target offset is reported instead
            // of the element's position.
            if (isDesiredPlayPositionSet)
                // desiredPlayPosition gets set in SeekToPosition
                currentCorrectedPosition = desiredPlayPosition;

            var cumulativePosition = TimeSpan.Zero;
            // An index past the last item publishes 0.
            if (this.currentPlaylistItemIndex < this.playlist.Items.Count)
            {
                PlaylistItem currentPlaylistItem = this.playlist.Items[this.currentPlaylistItemIndex];
                cumulativePosition = currentPlaylistItem.CumulativeDuration -
                                     (currentPlaylistItem.InventoryItem.Duration - currentCorrectedPosition);
            }
            RaiseMediaPlayerControlPositionChangedEvent(new MediaPlayerControlPositionChangedEventArgs
            {
                PositionInSeconds = cumulativePosition.TotalSeconds
            });
        }

        private void RaiseMediaPlayerControlPositionChangedEvent(MediaPlayerControlPositionChangedEventArgs e)
        {
            // The delegate is copied to a local so that it cannot become null between the check
            // and the call.
            var handler = this.MediaPlayerControlPositionChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion
    }
}

namespace SELVEVIK.Controls.Converters
{
    /// <summary>
    /// Converter for FadeTypes.
    /// </summary>
    public class FadeTypeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a FadeType value to Visibility.Collapsed if the FadeType's value is Fade.none, it returns Visibility.Visible otherwise.
        /// </summary>
        /// <param name="value">Must be type FadeType, throws an exception otherwise.</param>
        /// <returns>Visibility.Collapsed if the FadeType's value is Fade.none, else returns Visibility.Visible.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a FadeType, null included, throws.
            if (!(value is FadeType))
                throw new ArgumentException("FadeTypeToVisibilityConverter can only convert from FadeType's");
            
            if ((FadeType)value == FadeType.None)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
