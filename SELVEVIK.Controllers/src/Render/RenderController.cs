namespace SELVEVIK.Controllers.Render
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using SELVEVIK.Common;
    using SELVEVIK.Controllers.Data;
    using SELVEVIK.Controllers.Slicer;
    using SELVEVIK.Models;

    /// <summary>
    /// Handles the rendering of content for display on LED walls.
    /// </summary>
    /// <seealso cref="SELVEVIK.Controllers.ControllerBase" />
    /// <seealso cref="SELVEVIK.Controllers.Render.IRenderController" />
    public class RenderController : ControllerBase, IRenderController, IRenderControllerData
    {
        private readonly ISlicerController slicerController;
        private readonly Dictionary<string, ILcfGenerator> lcfGenerators;
        private bool startedRendering;
        private Playlist currentRenderingPlaylist;
        /// <summary>
        /// Index into currentRenderingPlaylist.Items of the item being sliced.
        /// </summary>
        private int currentPlaylistItemIndex;
        /// <summary>
        /// Zero-based count of non-empty playlists already finished, and passed to the slicer as
        /// the playlist id.
        /// </summary>
        private int currentLcfPlaylistId;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderController"/> class.
        /// </summary>
        /// <param name="slicer">The slicer controller.</param>
        public RenderController(ISlicerController slicer)
        {
            this.slicerController = slicer;
            this.lcfGenerators = new Dictionary<string, ILcfGenerator>();

            this.LcfGeneratorFactory = new LcfGeneratorFactory();

            this.currentPlaylistItemIndex = 0;
            this.currentLcfPlaylistId = 0;
            this.currentRenderingPlaylist = null;
            this.startedRendering = false;
            this.RenderSettings = new RenderSettings();

            // The slicer drives the run through these events: each finished item starts the next
            // one.
            this.slicerController.CancelledRenderingPlaylistItem += this.OnCancelledRenderingPlaylistItem;
            this.slicerController.FinishedRenderingPlaylistItem += this.OnFinishedRenderingPlaylistItem;
            this.slicerController.SlicingProgressUpdated += this.OnSlicingProgressUpdated;
            this.slicerController.SlicingFrameUpdated += this.OnSlicingFrameUpdated;
            this.slicerController.FinishedRenderingPlaylists += this.OnFinishedRenderingPlaylists;
            // These are re-raised with this controller as sender. Being lambdas, they cannot be
            // removed with -=.
            this.slicerController.FailedFrameGrabbingPlaylistItem += (s, e) => this.FailedFrameGrabbingPlaylistItem?.Invoke(this, e);
            this.slicerController.FailedRendering += (s, e) => this.FailedRendering?.Invoke(this, e);
            // Added after the forwarding handler above, and delegates run in subscription order,
            // so FailedRendering subscribers hear of the failure while startedRendering is still
            // true and before the generators are finalized.
            this.slicerController.FailedRendering += this.OnFailedRendering;
        }

        private void OnFailedRendering(object sender, FailedRenderingEventArgs e)
        {
            // This clears startedRendering before the cancel request, so a cancelled notification
            // that follows is dropped by OnCancelledRenderingPlaylistItem and no CanceledRendering
            // event follows a failure.
            this.FinalizeLcfGeneratorsAndResetRenderingState();
            this.slicerController.CancelRenderingPlaylistItem();
        }

        /// <summary>
        /// Called when [slicing progress updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SlicingProgressUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnSlicingProgressUpdated(object sender, SlicingProgressUpdatedEventArgs e)
        {
            RenderProgressUpdatedEventArgs args = new RenderProgressUpdatedEventArgs()
            {
                TotalRenderProgress = this.CalculateRenderProgress(),
                PlaylistItemProgress = e.Progress,
            };
            this.RaiseRenderProgressUpdatedEvent(args);
        }

        /// <summary>
        /// Called when [slicing frame updated].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SlicingFrameUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnSlicingFrameUpdated(object sender, SlicingFrameUpdatedEventArgs e)
        {
            // Subscribers get their own copy, so disposing or keeping it leaves the slicer's
            // bitmap untouched.
            var frame = e.Frame != null ? (Bitmap)e.Frame.Clone() : null;
            RenderFrameUpdatedEventArgs args = new RenderFrameUpdatedEventArgs()
            {
                Frame = frame,
            };
            this.RaiseRenderFrameUpdatedEvent(args);
        }

        /// <summary>
        /// Called when [finished rendering playlist item].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FinishedRenderingPlaylistItemEventArgs"/> instance containing the event data.</param>
        private void OnFinishedRenderingPlaylistItem(object sender, FinishedRenderingPlaylistItemEventArgs e)
        {
            this.FinishedRenderingPlaylistItem();
        }

        /// <summary>
        /// Called when [cancelled rendering playlist item].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCancelledRenderingPlaylistItem(object sender, EventArgs e)
        {
            // Notifications that arrive while not rendering are ignored, for example after a
            // failure has already reset the state.
            if (!this.startedRendering)
            {
                return;
            }

            this.FinalizeLcfGeneratorsAndResetRenderingState();
            this.RaiseCanceledRenderingEvent(EventArgs.Empty);
        }

        /// <summary>
        /// This only stores the name. No event is raised and no save is started.
        /// </summary>
        public void PrepareRendering(string lcfFileName)
        {
            this.RenderSettings.LcfFileName = lcfFileName;
        }

        /// <summary>
        /// Occurs when rendering process is starting.
        /// </summary>
        public event EventHandler StartingRendering;

        /// <summary>
        /// Occurs when rendering has failed to start.
        /// </summary>
        public event EventHandler<StartRenderingFailedEventArgs> StartRenderingFailed;

        /// <summary>
        /// Occurs when rendering process is finished.
        /// </summary>
        public event EventHandler FinishedRendering;

        /// <summary>
        /// Occurs when rendering process gets canceled.
        /// </summary>
        public event EventHandler CanceledRendering;

        /// <summary>
        /// Occurs when rendering process gets canceled due to there being no panels on the current wall.
        /// </summary>
        public event EventHandler NoPanelsOnWall;

        /// <summary>
        /// Occurs when there is no playlist to render.
        /// </summary>
        public event EventHandler NoPlaylistToRender;

        /// <summary>
        /// Occurs when there is an empty playlist being rendered.
        /// </summary>
        public event EventHandler<EmptyPlaylistRenderingEventArgs> EmptyPlaylistRendering;

        /// <summary>
        /// Occurs when render settings are changed.
        /// </summary>
        public event EventHandler<RenderSettingsChangedEventArgs> RenderSettingsChanged;

        /// <summary>
        /// Occurs when the render progress is updated.
        /// </summary>
        public event EventHandler<RenderProgressUpdatedEventArgs> RenderProgressUpdated;

        /// <summary>
        /// Occurs when the render frame is updated.
        /// </summary>
        public event EventHandler<RenderFrameUpdatedEventArgs> RenderFrameUpdated;

        /// <summary>
        /// Occurs when there was an error when trying to grab the first frame of a playlist item.
        /// </summary>
        public event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem;

        /// <summary>
        /// Occurs when there is an error during rendering.
        /// </summary>
        public event EventHandler<FailedRenderingEventArgs> FailedRendering;

        /// <summary>
        /// Gets or sets the data controller.
        /// </summary>
        /// <value>
        /// The data controller.
        /// </value>
        public IDataControllerData DataController { get; set; }

        /// <summary>
        /// Gets or sets the LCF generator factory.
        /// </summary>
        /// <value>
        /// The LCF generator factory.
        /// </value>
        public ILcfGeneratorFactory LcfGeneratorFactory { get; set; }

        /// <summary>
        /// Gets or sets the render settings.
        /// </summary>
        /// <value>
        /// The render settings.
        /// </value>
        public RenderSettings RenderSettings { get; set; }

        /// <summary>
        /// Sets the LCF file name and starts the save workflow that leads to rendering.
        /// </summary>
        [ProjectChanged]
        public void StartRendering(string lcfFileName)
        {
            // A null or empty name does nothing: no save and no rendering.
            if (!string.IsNullOrEmpty(lcfFileName))
            {
                this.RenderSettings.LcfFileName = lcfFileName;
                // The new name is stored and announced before the in-progress check, so it stays
                // set even when the call then throws.
                this.RaiseRenderSettingsChangedEvent(new RenderSettingsChangedEventArgs((RenderSettings)this.RenderSettings.Clone()));
                if (this.startedRendering)
                {
                    throw new InvalidOperationException("Cannot start rendering when rendering is already in progress.");
                }

                SaveWorkflowPackage package = new SaveWorkflowPackage
                {
                    FinishedAction = SaveWorkflowPackage.Action.Render,
                    SaveWanted = true,
                };
                // Rendering is not started here. The package asks the save workflow to run its
                // Render action once saving completes.
                this.DataController.ExecuteSaveWorkflow(package);
            }
        }

        public void StartRendering()
        {
            if (this.startedRendering)
            {
                throw new InvalidOperationException("Cannot start rendering when rendering is already in progress.");
            }

            // Playlist ids count only non-empty playlists, from 0 up to NonEmptyPlaylistCount - 1,
            // matching the playlist count each generator is initialised with.
            this.currentLcfPlaylistId = 0;
            // With no current playlist, IndexOf in GetPlaylistForRendering returns -1, so the
            // search starts at the first playlist.
            this.currentRenderingPlaylist = null;
            this.currentRenderingPlaylist = this.GetPlaylistForRendering();
            if (this.currentRenderingPlaylist == null)
            {
                this.RaiseNoPlaylistToRender(EventArgs.Empty);
                return;
            }

            // This runs before the check below, which reads IsFound and CanDecode.
            this.DataController.UpdateMediaInformation();

            // Is there anything that we would need to do before starting rendering?
            StartRenderingFailedEventArgs startRenderingFailedEventArgs = new StartRenderingFailedEventArgs();
            // All playlists are checked, not only the first one to be rendered. Any broken item
            // blocks the whole run.
            this.CheckForMissingOrNonDecodeablePlaylistItemsBeforeRendering(startRenderingFailedEventArgs);

            if (startRenderingFailedEventArgs.BrokenInventoryItems.Count > 0)
            {
                this.RaiseStartRenderingFailedEvent(startRenderingFailedEventArgs);
                return;
            }

            WallOffset wallOffset = this.GetWallOffsetForPlaylist(this.currentRenderingPlaylist);

            if (this.DataController.WallData.WallPanels.Count == 0)
            {
                this.RaiseNoPanelsOnWall(EventArgs.Empty);
                return;
            }

            // This path, like a first playlist without a wall offset, returns without raising any event.
            if (string.IsNullOrEmpty(this.DataController.ProjectDirectory) || wallOffset == null)
            {
                return;
            }

            // Setup all the wall panels.
            try
            {
                this.CreateLcfGenerators();
            }
            catch (Exception ex)
            {
                // For example, two panels with one player name open the same .lcf file. The files
                // opened before the failure are closed again and rendering does not start.
                foreach (var generator in this.lcfGenerators.Values)
                {
                    generator.Dispose();
                }

                this.lcfGenerators.Clear();
                this.FailedRendering?.Invoke(this, new FailedRenderingEventArgs { Exception = ex });
                return;
            }

            // Setup the background rendering process
            this.startedRendering = true;
            // WallData is passed as a clone, but the generator dictionary is passed as is, and
            // CreateLcfGenerators refills it on the next run.
            this.slicerController.StartRendering((WallData)this.DataController.WallData.Clone(), this.lcfGenerators);

            // Items[0] exists because GetPlaylistForRendering only returns playlists with items.
            this.slicerController.StartRenderingPlaylistItem((PlaylistItem)this.currentRenderingPlaylist.Items[0].Clone(), (WallOffset)wallOffset.Clone(), this.currentLcfPlaylistId);

            this.RaiseStartingRenderingEvent(EventArgs.Empty);

            // Empty playlists are skipped by rendering, and they are reported only after rendering
            // has started.
            var emptyPlaylists = this.DataController.MediaData.Playlists.Where(p => p.Items.Count == 0);
            foreach (var emptyPlaylist in emptyPlaylists)
            {
                this.RaiseEmptyPlaylistRendering(new EmptyPlaylistRenderingEventArgs()
                {
                    Playlist = (Playlist)emptyPlaylist.Clone(),
                });
            }
        }

        private void CheckForMissingOrNonDecodeablePlaylistItemsBeforeRendering(StartRenderingFailedEventArgs startRenderingFailedEventArgs)
        {
            BrokenInventoryItem brokenInventoryItem;
            foreach (var playlist in this.DataController.MediaData.Playlists)
            {
                foreach (var playlistItem in playlist.Items)
                {
                    if (!playlistItem.InventoryItem.IsFound || !playlistItem.InventoryItem.CanDecode)
                    {
                        // Each broken inventory item is listed once by Id, and each playlist using
                        // it is added once.
                        brokenInventoryItem = startRenderingFailedEventArgs.BrokenInventoryItems.Find(b => b.InventoryItem.Id == playlistItem.InventoryItem.Id);
                        if (brokenInventoryItem == null)
                        {
                            brokenInventoryItem = new BrokenInventoryItem()
                            {
                                InventoryItem = (InventoryItem)playlistItem.InventoryItem.Clone(),
                            };
                            startRenderingFailedEventArgs.BrokenInventoryItems.Add(brokenInventoryItem);
                        }

                        Playlist existingPlaylist = brokenInventoryItem.Playlists.Find(p => p.Id == playlist.Id);
                        if (existingPlaylist == null)
                        {
                            brokenInventoryItem.Playlists.Add((Playlist)playlist.Clone());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the rendering process that is currently ongoing.
        /// </summary>
        public void CancelRendering()
        {
            if (this.startedRendering)
            {
                // Cancellation finishes when the slicer reports it, at which point
                // OnCancelledRenderingPlaylistItem finalizes the files and raises
                // CanceledRendering.
                this.slicerController.CancelRenderingPlaylistItem();
            }
        }

        /// <summary>
        /// Imports the render settings.
        /// </summary>
        /// <param name="renderSettings">The render settings.</param>
        [ProjectChanged]
        public void ImportRenderSettings(RenderSettings renderSettings)
        {
            // Only these two values are copied, and the event carries a clone of the argument
            // rather than of RenderSettings.
            this.RenderSettings.FramesPerSecond = renderSettings.FramesPerSecond;
            this.RenderSettings.LcfFileName = renderSettings.LcfFileName;

            this.RaiseRenderSettingsChangedEvent(new RenderSettingsChangedEventArgs((RenderSettings)renderSettings.Clone()));
        }

        private void FinishedRenderingPlaylistItem()
        {
            // A finished notification after a failure or cancellation must not start another item.
            if (!this.startedRendering)
            {
                return;
            }

            this.SetNextPlaylistItemReadyForRendering();

            // Start rendering process
            var wallOffset = this.GetWallOffsetForPlaylist(this.currentRenderingPlaylist);
            // Both the end of the last non-empty playlist and a playlist with no wall offset lead
            // to the final StartRenderingPlaylists step below.
            if (this.currentRenderingPlaylist != null && wallOffset != null)
            {
                var playlistItem = (PlaylistItem)this.currentRenderingPlaylist.Items[this.currentPlaylistItemIndex].Clone();
                this.slicerController.StartRenderingPlaylistItem(playlistItem, (WallOffset)wallOffset.Clone(), this.currentLcfPlaylistId);
            }
            else
            {
                // The slicer gets clones of every non-empty playlist, and it reports completion
                // through FinishedRenderingPlaylists.
                var playlists = this.DataController.MediaData.Playlists.Where(p => p.Items.Count > 0).Select(p => (Playlist)p.Clone()).ToList();
                this.slicerController.StartRenderingPlaylists(playlists);
            }
        }

        private void OnFinishedRenderingPlaylists(object sender, EventArgs e)
        {
            // The slicer also raises this after a failure, which has already reset the state and
            // been reported; it is then ignored, so no FinishedRendering follows FailedRendering.
            if (!this.startedRendering)
            {
                return;
            }

            // The .lcf files are finalized before the project is prepared for upload, and
            // FinishedRendering is raised only after both.
            this.FinalizeLcfGeneratorsAndResetRenderingState();
            DataController.PrepareProjectForUploading(true, true, false);
            this.RaiseFinishedRenderingEvent(EventArgs.Empty);
        }

        /// <summary>
        /// Prepares for rendering the next playlist item.
        /// </summary>
        private void SetNextPlaylistItemReadyForRendering()
        {
            // Moves to the next item, or, past the last item, to the first item of the next
            // non-empty playlist.
            this.currentPlaylistItemIndex++;
            if (this.currentPlaylistItemIndex < this.currentRenderingPlaylist.Items.Count)
            {
                return;
            }

            // We have reached end of this playlist, so let's try to get a next playlis for rendering.
            this.currentRenderingPlaylist = this.GetPlaylistForRendering();
            // This increments even when no playlist is left, so after the last one the id equals
            // the number of non-empty playlists.
            this.currentLcfPlaylistId++;
        }

        /// <summary>
        /// Calculates the render progress.
        /// </summary>
        /// <returns>Current render progress, between 0 and 1.</returns>
        private double CalculateRenderProgress()
        {
            var totalPlaylistItemCount = this.DataController.MediaData.Playlists.Sum(playlist => playlist.Items.Count);
            var playlistItemsDone = 0;

            // The finished playlists are the first currentLcfPlaylistId non-empty ones. Example:
            // playlists with 3, 2 and 5 items give a total of 10. With
            // currentLcfPlaylistId 1 and item index 1, progress is (3 + 1) / 10 = 0.4. With no
            // items at all, the double division yields NaN rather than throwing.
            playlistItemsDone += this.DataController.MediaData.Playlists.Where(p => p.Items.Count > 0).Take(this.currentLcfPlaylistId).Sum(p => p.Items.Count);

            playlistItemsDone += this.currentPlaylistItemIndex;

            return (double)playlistItemsDone / totalPlaylistItemCount;
        }

        /// <summary>
        /// Gets the next playlist that contains items to be rendered.
        /// </summary>
        /// <returns>A non-empty playlist or <c>null</c>.</returns>
        private Playlist GetPlaylistForRendering()
        {
            // Every caller relies on this reset, so a newly chosen playlist always starts at item
            // 0.
            this.currentPlaylistItemIndex = 0;

            int nextPlaylistIndex = this.DataController.MediaData.Playlists.IndexOf(this.currentRenderingPlaylist);
            ++nextPlaylistIndex;
            // Cleared so that null is returned when no later playlist has items.
            this.currentRenderingPlaylist = null;

            for (; nextPlaylistIndex < this.DataController.MediaData.Playlists.Count; nextPlaylistIndex++)
            {
                var playlist = this.DataController.MediaData.Playlists[nextPlaylistIndex];

                if (playlist.Items.Count > 0)
                {
                    // A clone is returned, so later edits to the media data do not change the
                    // playlist being rendered.
                    this.currentRenderingPlaylist = (Playlist)playlist.Clone();
                    return this.currentRenderingPlaylist;
                }
            }

            return this.currentRenderingPlaylist;
        }

        /// <summary>
        /// Gets the wall offset for the given playlist.
        /// </summary>
        /// <param name="playlist">The playlist.</param>
        /// <returns>First wall offset found, <c>null</c> if no wall offset for the given playlist found.</returns>
        private WallOffset GetWallOffsetForPlaylist(Playlist playlist)
        {
            if (playlist == null)
            {
                return null;
            }

            // Returns the first offset matching the playlist Id, or null.
            return this.DataController.WallOffsetData.WallOffsets.Find(o => o.PlaylistId == playlist.Id);
        }

        /// <summary>
        /// Creates the LCF generators.
        /// </summary>
        private void CreateLcfGenerators()
        {
            // Generators from the previous run are dropped here, and one new generator is made per
            // panel.
            this.lcfGenerators.Clear();
            foreach (WallPanel wallPanel in this.DataController.WallData.WallPanels)
            {
                ILcfGenerator generator = this.LcfGeneratorFactory.Create();
                // A duplicate panel Id makes Dictionary.Add throw.
                this.lcfGenerators.Add(wallPanel.Id, generator);

                // Panels with the same PlayerName share one directory, and CreateDirectory does
                // nothing when it already exists.
                string playerPath = Path.Combine(this.DataController.ProjectDirectory, wallPanel.PlayerName);
                DirectoryInfo playerDirectoryInfo = Directory.CreateDirectory(playerPath);
                // File.Create overwrites an .lcf file left from an earlier run. The open stream is
                // handed to the generator.
                string lcfPath = Path.Combine(playerDirectoryInfo.FullName, this.RenderSettings.LcfFileName + ".lcf");

                // Panel size in pixels is the physical size divided by pitch, truncated. For
                // example, width 1000 at pitch 3.9 gives 256.4, which becomes 256.
                generator.Init(File.Create(lcfPath), this.DataController.MediaData.NonEmptyPlaylistCount, new System.Windows.Size((int)(wallPanel.Width / wallPanel.Pitch), (int)(wallPanel.Height / wallPanel.Pitch)));
            }
        }

        /// <summary>
        /// Finalizes the LCF generators and resets rendering flag.
        /// </summary>
        private void FinalizeLcfGeneratorsAndResetRenderingState()
        {
            foreach (var lcfGenerator in this.lcfGenerators.Values)
            {
                lcfGenerator.FinalizeFile();
            }

            // Each generator is finalized once; a later call (failure, dispose) finds none.
            this.lcfGenerators.Clear();

            // Once cleared, late item-finished or cancelled notifications from the slicer are
            // ignored.
            this.startedRendering = false;
        }

        /// <summary>
        /// Raises the starting rendering event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RaiseStartingRenderingEvent(EventArgs e)
        {
            EventHandler handler = this.StartingRendering;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the start rendering failed event.
        /// </summary>
        /// <param name="e">The <see cref="StartRenderingFailedEventArgs"/> instance containing the event data.</param>
        private void RaiseStartRenderingFailedEvent(StartRenderingFailedEventArgs e)
        {
            EventHandler<StartRenderingFailedEventArgs> handler = this.StartRenderingFailed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the finished rendering event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RaiseFinishedRenderingEvent(EventArgs e)
        {
            EventHandler handler = this.FinishedRendering;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the canceled rendering event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RaiseCanceledRenderingEvent(EventArgs e)
        {
            EventHandler handler = this.CanceledRendering;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the wall has no panels event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RaiseNoPanelsOnWall(EventArgs e)
        {
            EventHandler handler = this.NoPanelsOnWall;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the no playlist to render event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RaiseNoPlaylistToRender(EventArgs e)
        {
            EventHandler handler = this.NoPlaylistToRender;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the empty playlist rendering event.
        /// </summary>
        /// <param name="e">The <see cref="EmptyPlaylistRenderingEventArgs"/> instance containing the event data.</param>
        private void RaiseEmptyPlaylistRendering(EmptyPlaylistRenderingEventArgs e)
        {
            EventHandler<EmptyPlaylistRenderingEventArgs> handler = this.EmptyPlaylistRendering;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the render settings changed event.
        /// </summary>
        /// <param name="e">The <see cref="RenderSettingsChangedEventArgs"/> instance containing the event data.</param>
        private void RaiseRenderSettingsChangedEvent(RenderSettingsChangedEventArgs e)
        {
            EventHandler<RenderSettingsChangedEventArgs> handler = this.RenderSettingsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the render progress updated event.
        /// </summary>
        /// <param name="e">The <see cref="RenderProgressUpdatedEventArgs"/> instance containing the event data.</param>
        private void RaiseRenderProgressUpdatedEvent(RenderProgressUpdatedEventArgs e)
        {
            EventHandler<RenderProgressUpdatedEventArgs> handler = this.RenderProgressUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises the render frame updated event.
        /// </summary>
        /// <param name="e">The <see cref="RenderFrameUpdatedEventArgs"/> instance containing the event data.</param>
        private void RaiseRenderFrameUpdatedEvent(RenderFrameUpdatedEventArgs e)
        {
            EventHandler<RenderFrameUpdatedEventArgs> handler = this.RenderFrameUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public override void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
            this.FinalizeLcfGeneratorsAndResetRenderingState();
        }
    }
}
