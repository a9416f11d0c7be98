/*
 * Drives playlist preview playback and keeps one wall offset per playlist. Playback is a small
 * state machine in initiatedPlaying and pausedPlaying: PlayPreview starts or resumes, PausePreview
 * and StopPreview change the flags, and the next, previous, finished and seek calls act only while
 * playback runs. Each action is announced through an event carrying Clone() results, so listeners
 * learn of playlists, items, offsets and wall data through event args. Wall offsets live in
 * WallOffsetData, keyed by PlaylistId. DataController must be set before any method that reads it.
 */
using SELVEVIK.Common;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Slicer;
using SELVEVIK.Models;
using SELVEVIK.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;

namespace SELVEVIK.Controllers.Preview
{
    public class PreviewController : ControllerBase, IPreviewController, IPreviewControllerData
    {
        #region Private Fields
        /// <summary>
        /// True only after PausePreview while playback was initiated. PlayPreview clears it by
        /// resuming, and StopPreview clears it by resetting.
        /// </summary>
        private bool pausedPlaying;
        /// <summary>
        /// Set when a playlist starts and cleared only by StopPreview. Next, previous and finished
        /// need it true and pausedPlaying false; seeking needs only this flag true.
        /// </summary>
        private bool initiatedPlaying;
        /// <summary>
        /// Clone() of the playlist last started. StopPreview does not clear it, so
        /// PreviewNewSelection still compares against it after a stop.
        /// </summary>
        private Playlist currentPlayingPlaylist;
        /// <summary>
        /// Last mode passed to SetPreviewMode. While it is Disabled, SetWallOffset and
        /// AutoSizeVirtualFrame return without changes.
        /// </summary>
        private PreviewMode previewMode;
        #endregion

        #region Public Events
        public event EventHandler<StartPlayingPreviewEventArgs> StartPlayingPreview;
        public event EventHandler StopPlayingPreview;
        public event EventHandler PausePlayingPreview;
        public event EventHandler ContinuePlayingPreview;
        public event EventHandler<PreviewModeChangedEventArgs> PreviewModeChanged;
        public event EventHandler<WallOffsetChangedEventArgs> WallOffsetChanged;
        public event EventHandler<StartPlayingPlaylistItemEventArgs> StartPlayingPlaylistItem;
        #endregion

        #region Properties
        public IDataControllerData DataController { get; set; }

        public WallOffsetData WallOffsetData { get; set; }
        #endregion

        #region Constructors
        public PreviewController()
        {
            pausedPlaying = false;
            initiatedPlaying = false;
            currentPlayingPlaylist = null;

            WallOffsetData = new WallOffsetData();
            previewMode = PreviewMode.Disabled;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// With nothing selected nothing happens. A paused, initiated preview resumes through the
        /// continue event without re-reading the selection. In every other case, including a pause
        /// raised before anything started, the current selection is cloned and started from the
        /// beginning.
        /// </summary>
        public void PlayPreview()
        {
            if (DataController.MediaData.SelectedPlaylist == null)
                return;

            if (pausedPlaying && initiatedPlaying)
            {
                pausedPlaying = false;
                RaiseContinuePlayingPreviewEvent(EventArgs.Empty);
                return;
            }

            initiatedPlaying = true;
            currentPlayingPlaylist = (Playlist)DataController.MediaData.SelectedPlaylist.Clone();
            RaiseStartPlayingPreviewEvent(new StartPlayingPreviewEventArgs(currentPlayingPlaylist));
        }

        public void PlayNextPlaylist()
        {
            if (!initiatedPlaying || pausedPlaying)
                return;

            // Position is found by Equals against the stored clone. If it is not found, FindIndex
            // gives -1 and the increment turns it into 0, so playback moves to the first playlist;
            // past the last playlist it also wraps to 0.
            var currentIndex = DataController.MediaData.Playlists.FindIndex(playlist => playlist.Equals(currentPlayingPlaylist));
            currentIndex++;
            if (currentIndex >= DataController.MediaData.Playlists.Count)
                currentIndex = 0;

            currentPlayingPlaylist = (Playlist)DataController.MediaData.Playlists[currentIndex].Clone();
            RaiseStartPlayingPreviewEvent(new StartPlayingPreviewEventArgs(currentPlayingPlaylist));

            // Selection is moved to the newly started playlist after its start event is raised.
            DataController.SelectPlaylist(currentPlayingPlaylist.Id);
        }

        public void PlayPreviousPlaylist()
        {
            if (!initiatedPlaying || pausedPlaying)
                return;

            // A not-found -1 becomes -2, and index 0 becomes -1; both wrap to the last playlist,
            // e.g. to index 3 with 4 playlists.
            var currentIndex = DataController.MediaData.Playlists.FindIndex(playlist => playlist.Equals(currentPlayingPlaylist));
            currentIndex--;
            if (currentIndex < 0)
                currentIndex = DataController.MediaData.Playlists.Count - 1;

            currentPlayingPlaylist = (Playlist)DataController.MediaData.Playlists[currentIndex].Clone();
            RaiseStartPlayingPreviewEvent(new StartPlayingPreviewEventArgs(currentPlayingPlaylist));

            DataController.SelectPlaylist(currentPlayingPlaylist.Id);
        }

        public void StopPreview()
        {
            // Both flags reset, so the next PlayPreview starts afresh instead of resuming.
            // currentPlayingPlaylist is kept.
            pausedPlaying = false;
            initiatedPlaying = false;
            RaiseStopPlayingPreviewEvent(EventArgs.Empty);
        }

        /// <summary>
        /// The pause event is raised even when nothing was started. In that case the flag stays
        /// false, and a later PlayPreview starts rather than resumes.
        /// </summary>
        public void PausePreview()
        {
            if (initiatedPlaying)
                pausedPlaying = true;

            RaisePausePlayingPreviewEvent(EventArgs.Empty);
        }

        public void SeekToPlaylistItem(PlaylistItem playlistItem)
        {
            if (playlistItem == null)
                return;

            if (!initiatedPlaying)
                return;

            // Items are matched by Id, not by reference, so the argument may be a different
            // instance of the item.
            var currentIndex = currentPlayingPlaylist.Items.FindIndex(p => p.Id == playlistItem.Id);

            if (currentIndex == -1)
                return;

            // The seek time is the previous item's CumulativeDuration, or zero for the first item.
            // For example, if item 1 has CumulativeDuration 30 s, seeking item 2 sends 30 s.
            var cumulativeDuration = TimeSpan.Zero;
            var previousIndex = currentIndex - 1;
            if (previousIndex >= 0)
                cumulativeDuration = currentPlayingPlaylist.Items[currentIndex - 1].CumulativeDuration;

            var eventArgs = new StartPlayingPlaylistItemEventArgs
            {
                PlaylistItem = (PlaylistItem)currentPlayingPlaylist.Items[currentIndex].Clone(),
                SeekTimeInSeconds = cumulativeDuration
            };
            RaiseStartPlayingPlaylistItemEvent(eventArgs);
        }

        /// <summary>
        /// Unless paused or stopped, the same playlist restarts with a fresh Clone(), so playback
        /// loops; the selection is not re-read.
        /// </summary>
        public void FinishedPlayingPlaylist()
        {
            if (!initiatedPlaying || pausedPlaying)
                return;
            RaiseStartPlayingPreviewEvent(new StartPlayingPreviewEventArgs((Playlist)currentPlayingPlaylist.Clone()));
        }

        public void SetPreviewMode(PreviewMode mode)
        {
            previewMode = mode;

            WallOffset currentOffset = null;
            WallData currentWallData = null;
            
            // Only when disabling is the selected playlist's offset and a wall copy attached;
            // other modes send both as null. Without a selection no offset is attached.
            if (mode == PreviewMode.Disabled)
            {
                currentOffset = WallOffsetData.WallOffsets.Find(w => w.PlaylistId == DataController.MediaData.SelectedPlaylist?.Id);
                
                if (DataController.WallData != null)
                    currentWallData = (WallData)DataController.WallData.Clone();
            }
            
            if (currentOffset != null)
                currentOffset = (WallOffset)currentOffset.Clone();
            
            // The event is raised for every call, even when the mode did not change.
            RaisePreviewModeChangedEvent(new PreviewModeChangedEventArgs { PreviewMode = previewMode, WallOffset = currentOffset, WallData = currentWallData });
        }

        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void SetWallOffset(WallOffset wallOffset)
        {
            // Offsets are only accepted while a preview mode is active; UpdateOrAddWallOffset
            // itself has no such check.
            if (previewMode == PreviewMode.Disabled)
                return;

            UpdateOrAddWallOffset(wallOffset);
        }

        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void UpdateOrAddWallOffset(WallOffset wallOffset)
        {
            // The stored entry is a Clone() of the argument. One entry per PlaylistId is kept: a
            // match is replaced in place, otherwise the clone is appended.
            var clonedWallOffset = (WallOffset)wallOffset.Clone();
            var currentIndex = WallOffsetData.WallOffsets.FindIndex(o => o.PlaylistId == clonedWallOffset.PlaylistId);
            if (currentIndex > -1)
                WallOffsetData.WallOffsets[currentIndex] = clonedWallOffset;
            else
                WallOffsetData.WallOffsets.Add(clonedWallOffset);

            // Listeners get another Clone(), not the stored entry.
            RaiseWallOffsetChangedEvent(new WallOffsetChangedEventArgs { WallOffset = (WallOffset)clonedWallOffset.Clone() });
        }

        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void RemoveUnusedWallOffsets()
        {
            if (WallOffsetData == null)
                return;
            if (DataController.MediaData == null)
                return;
            var availablePlaylists = DataController.MediaData.Playlists;
            if (availablePlaylists == null)
                return;

            // An offset is removable when no playlist has its PlaylistId. Offsets are collected
            // into a list first, because removing from WallOffsets while the query enumerates it
            // would throw.
            var removableWallOffsets = WallOffsetData.WallOffsets
                .Select(wallOffset => new { wallOffset, found = availablePlaylists.Find(p => p.Id == wallOffset.PlaylistId) })
                .Where(b => b.found == null)
                .Select(b => b.wallOffset)
                .ToList();

            foreach (var wallOffset in removableWallOffsets)
                WallOffsetData.WallOffsets.Remove(wallOffset);
        }

        /// <summary>
        /// No selection stops the preview. The playlist already playing is ignored, and a paused
        /// preview stops. A running preview restarts with the new selection, and a preview never
        /// started stays idle.
        /// </summary>
        public void PreviewNewSelection()
        {
            if (DataController.MediaData.SelectedPlaylist == null)
            {
                StopPreview();
                return;
            }

            if (currentPlayingPlaylist != null && currentPlayingPlaylist.Id == DataController.MediaData.SelectedPlaylist.Id)
                return;

            if (pausedPlaying && initiatedPlaying)
            {
                StopPreview();
                return;
            }

            if (!pausedPlaying && initiatedPlaying)
            {
                initiatedPlaying = true;
                currentPlayingPlaylist = (Playlist)DataController.MediaData.SelectedPlaylist.Clone();
                RaiseStartPlayingPreviewEvent(new StartPlayingPreviewEventArgs(currentPlayingPlaylist));
            }
        }

        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void AutoSizeVirtualFrame(WallOffset wallOffset)
        {
            if (previewMode == PreviewMode.Disabled)
                return;

            if (wallOffset == null)
                return;

            // Only an existing offset for the playlist is resized in place. Unlike
            // UpdateOrAddWallOffset, nothing is added, and the argument's own Offset and Size are
            // not read.
            var foundOffset = WallOffsetData.WallOffsets.Find(w => w.PlaylistId == wallOffset.PlaylistId);

            if (foundOffset == null)
                return;

            // Without panels, the frame covers the whole wall from the origin.
            if (DataController.WallData.WallPanels.Count == 0)
            {
                foundOffset.Offset = new Vector(0, 0);
                foundOffset.Size = new Size(DataController.WallData.Wall.Width, DataController.WallData.Wall.Height);
            }
            else
            {
                // Bounding box of all panels. For example, panels at (10,20) size 100x50 and at
                // (200,20) size 50x50 give min (10,20) and max (250,70), so Offset (10,20) and
                // Size 240x50.
                var minX = double.MaxValue;
                var minY = double.MaxValue;
                double maxX = 0;
                double maxY = 0;

                foreach (var panel in DataController.WallData.WallPanels)
                {
                    minX = Math.Min(minX, panel.X);
                    minY = Math.Min(minY, panel.Y);
                    maxX = Math.Max(maxX, panel.Width + panel.X);
                    maxY = Math.Max(maxY, panel.Height + panel.Y);
                }

                foundOffset.Offset = new Vector(minX, minY);
                foundOffset.Size = new Size(maxX - minX, maxY - minY);
            }

            RaiseWallOffsetChangedEvent(new WallOffsetChangedEventArgs { WallOffset = (WallOffset)foundOffset.Clone() });
        }

        [ProjectChanged]
        public void ImportWallOffsetData(WallOffsetData wallOffsetData)
        {
            // Existing offsets are replaced wholesale, with one changed event per imported offset.
            // Offsets only in the old set get no event.
            WallOffsetData.WallOffsets.Clear();

            foreach (var wallOffset in wallOffsetData.WallOffsets)
            {
                WallOffsetData.WallOffsets.Add((WallOffset)wallOffset.Clone());
                RaiseWallOffsetChangedEvent(new WallOffsetChangedEventArgs { WallOffset = (WallOffset)wallOffset.Clone() });
            }

            // The preview is stopped before the mode is disabled. Disabling reads the selected
            // playlist's offset, if a playlist is selected.
            StopPreview();
            SetPreviewMode(PreviewMode.Disabled);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The handler is read into a local before the null check, so a handler removed between
        /// check and call cannot cause a null invocation. The other Raise methods follow the same
        /// pattern.
        /// </summary>
        private void RaisePausePlayingPreviewEvent(EventArgs e)
        {
            var pausePlayingPreview = PausePlayingPreview;
            if (pausePlayingPreview != null)
                pausePlayingPreview(this, e);
        }

        private void RaiseStartPlayingPreviewEvent(StartPlayingPreviewEventArgs e)
        {
            var startPlayingPreview = StartPlayingPreview;
            if (startPlayingPreview != null)
                startPlayingPreview(this, e);
        }

        private void RaiseStopPlayingPreviewEvent(EventArgs e)
        {
            var stopPlayingPreview = StopPlayingPreview;
            if (stopPlayingPreview != null)
                stopPlayingPreview(this, e);
        }

        private void RaiseContinuePlayingPreviewEvent(EventArgs e)
        {
            var continuePlayingPreview = ContinuePlayingPreview;
            if (continuePlayingPreview != null)
                continuePlayingPreview(this, e);
        }

        private void RaisePreviewModeChangedEvent(PreviewModeChangedEventArgs e)
        {
            var previewModeChanged = PreviewModeChanged;
            if (previewModeChanged != null)
                previewModeChanged(this, e);
        }

        public void RaiseWallOffsetChangedEvent(WallOffsetChangedEventArgs e)
        {
            var wallOffsetChanged = WallOffsetChanged;
            if (wallOffsetChanged != null)
                wallOffsetChanged(this, e);
        }

        private void RaiseStartPlayingPlaylistItemEvent(StartPlayingPlaylistItemEventArgs e)
        {
            var startPlayingPlaylistItem = StartPlayingPlaylistItem;
            if (startPlayingPlaylistItem != null)
                startPlayingPlaylistItem(this, e);
        }

        #endregion

        #region IController implementation
        public override void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
        }
        #endregion
    }
}
