/*
 * Turns media playlists into per-panel frame files for a wall of display panels, in two phases.
 * StartRendering stores the wall and the final generator of each panel. StartRenderingPlaylistItem
 * then grabs one item's frames, scales and cuts each frame into every panel's region, and writes
 * it to a temporary .tmp file in that panel's player folder, reporting progress, failure and
 * completion through events. StartRenderingPlaylists afterwards expands repetitions, reads those
 * temporary files back and appends each item's frames to the final generators, applying fades and
 * crossfades at item borders and reusing already written frames where no fade applies. The two
 * phases find the same temporary file only through a name built from the item's location, its hash
 * and the playlist index, and the files are deleted when the second phase ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using SELVEVIK.Common;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Models;
using Size = System.Windows.Size;

namespace SELVEVIK.Controllers.Slicer
{
    /// <summary>
    /// Holds state across calls, so the order matters: StartRendering first, then
    /// StartRenderingPlaylistItem once per item and playlist, then StartRenderingPlaylists.
    /// </summary>
    public class SlicerController : ControllerBase, ISlicerController
    {
        private readonly IFrameGrabberFactory frameGrabberFactory;
        private readonly IFadingAlgorithmFactory fadingAlgorithmFactory;
        private readonly ILcfGeneratorFactory lcfGeneratorFactory;
        private readonly ILcfReaderFactory lcfReaderFactory;
        /// <summary>
        /// The grabber of the item being grabbed; it is replaced on each new grab, and
        /// CancelRenderingPlaylistItem acts on it.
        /// </summary>
        private IFrameGrabber frameGrabber;
        /// <summary>
        /// Set by StartRendering; StartRenderingPlaylistItem does nothing while it or its panel
        /// list is null.
        /// </summary>
        private WallData wallData;
        /// <summary>
        /// Final generators, keyed by wall panel Id and indexed directly, so every panel of
        /// wallData needs an entry here before StartRenderingPlaylists runs.
        /// </summary>
        private Dictionary<string, ILcfGenerator> lcfGenerators; 
        /// <summary>
        /// Temporary generators per grabbed item, keyed by the item's location with the playlist id
        /// appended as text (for example "intro.mp4" and 2 give "intro.mp42"), then by panel Id. A
        /// key present here means the item was already grabbed for that playlist.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, ILcfGenerator>> playlistItemLcfGenerators;

        /// <summary>
        /// Supplies ProjectDirectory, the root under which player folders and temporary files are
        /// made; it must be set before any rendering call.
        /// </summary>
        public IDataControllerData DataController { get; set; }

        /// <summary>
        /// Raised from the grabber's handlers as well as from direct calls, so subscribers may be
        /// called on the grabber's thread.
        /// </summary>
        public event EventHandler<FinishedRenderingPlaylistItemEventArgs> FinishedRenderingPlaylistItem;
        public event EventHandler CancelledRenderingPlaylistItem;
        public event EventHandler<SlicingProgressUpdatedEventArgs> SlicingProgressUpdated;
        public event EventHandler<SlicingFrameUpdatedEventArgs> SlicingFrameUpdated;
        public event EventHandler FinishedRenderingPlaylists;
        public event EventHandler<FailedRenderingEventArgs> FailedRendering;
        public event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem;
        public SlicerController()
        {
            frameGrabberFactory = new FrameGrabberFactory();
            lcfGeneratorFactory = new LcfGeneratorFactory();
            lcfReaderFactory = new LcfReaderFactory();
            playlistItemLcfGenerators = new Dictionary<string, Dictionary<string, ILcfGenerator>>();
            fadingAlgorithmFactory = new FadingAlgorithmFactory();
        }

        #region ISlicerController implementation

        /// <summary>
        /// Starts a new rendering run by keeping the wall and the final per-panel generators and
        /// forgetting which items were already grabbed. The caller keeps ownership of the passed
        /// generators.
        /// </summary>
        public void StartRendering(WallData wall, Dictionary<string, ILcfGenerator> generators)
        {
            if (wall == null)
                throw new ArgumentNullException("wall");
            if (generators == null)
                throw new ArgumentNullException("generators");
            wallData = wall;
            lcfGenerators = generators;
            // Without this clear, items grabbed in an earlier run would be skipped and their
            // temporary files would not be written again.
            playlistItemLcfGenerators.Clear();
        }

        /// <summary>
        /// Writes one item's frames into temporary files, one per panel. The call sets up files and
        /// handlers and then starts the grabber; completion, cancellation and failure are reported
        /// only through events.
        /// </summary>
        public void StartRenderingPlaylistItem(PlaylistItem playlistItem, WallOffset wallOffset, int currentLcfPlaylistId)
        {
            if (wallData == null || wallData.WallPanels == null)
                return;
            
            var lcfItemReferences = new Dictionary<string, List<LcfItemReference>>();
            
            // An item already grabbed for this playlist id is not grabbed again; the finished
            // event is raised at once with an empty reference dictionary.
            if (playlistItemLcfGenerators.ContainsKey(playlistItem.Location + currentLcfPlaylistId))
            {
                RaiseFinishedRenderingPlaylistItemEvent(new FinishedRenderingPlaylistItemEventArgs { CachedLcfItemReferences = lcfItemReferences});
                return;
            }

            // A grabber is made only for an item that is grabbed, and the previous item's grabber
            // is disposed first.
            if (frameGrabber != null)
            {
                frameGrabber.Dispose();
            }
            // The grabber is made from the item's location, so one grabber serves exactly one
            // item.
            frameGrabber = frameGrabberFactory.Create(playlistItem.Location);

            var panelToLcfGeneratorDictionary = new Dictionary<string, ILcfGenerator>();
            // Registered before any file is opened; a failed setup below removes it again, so
            // the item is grabbed anew when it is rendered again.
            playlistItemLcfGenerators.Add(playlistItem.Location + currentLcfPlaylistId, panelToLcfGeneratorDictionary);

            try
            {
                // generate lcf file
                foreach (var wallPanel in wallData.WallPanels)
                {
                    // create player directory if not exists
                    var playerPath = Path.Combine(DataController.ProjectDirectory, wallPanel.PlayerName);
                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(playerPath);
                    // create lcf file
                    var lcfGenerator = lcfGeneratorFactory.Create();
                    // This name must match the ones built in StartRenderingPlaylists and for the
                    // next item's reader. The hash of the whole location keeps files of one name
                    // in different folders apart. For example, "intro.mp4" with hash 123 in
                    // playlist 2 gives "intro.mp41232.tmp".
                    var tempFileName = Path.Combine(playerPath, Path.GetFileName(playlistItem.Location) + playlistItem.Location.GetHashCode() + currentLcfPlaylistId + ".tmp");
                    // The frame size in pixels is the panel's size divided by its pitch; for
                    // example, width 1000 and pitch 2.5 give 400. The cast truncates any fraction.
                    lcfGenerator.Init(new FileStream(tempFileName, FileMode.Create), 1, new Size((int)(wallPanel.Width / wallPanel.Pitch), (int)(wallPanel.Height / wallPanel.Pitch)));
                    // A duplicate panel Id throws here and is handled by the catch below like any
                    // other setup failure.
                    panelToLcfGeneratorDictionary.Add(wallPanel.Id, lcfGenerator);
                }
            }
            catch (Exception ex)
            {
                // The key is removed, and generators created before the failure are disposed; the
                // failing panel was never added.
                playlistItemLcfGenerators.Remove(playlistItem.Location + currentLcfPlaylistId);
                foreach (var generator in panelToLcfGeneratorDictionary.Values)
                {
                    generator.Dispose();
                }
                // The grab is not started after a setup failure, so no further events come for
                // this item.
                RaiseFailedRenderingEvent(new FailedRenderingEventArgs {Exception = ex});
                return;
            }
            
            // Captured by the handlers below, so they accumulate across all FrameGrabbed calls of
            // this grab.
            var elapsedTime = 0.0;
            var processedFrames = 0;
            // Raised when grabbing ends: progress is forced to complete, each temporary file is
            // finalized, and then the generators are disposed whether or not finalizing succeeded.
            frameGrabber.Grabbed += (sender, e) =>
            {
                try
                {
                    // Passing the total as both values reports exactly 1.0, even if the summed
                    // frame durations fell short of it.
                    UpdateProgress(frameGrabber.TotalDuration, frameGrabber.TotalDuration);
                    foreach (var lcfGenerator in panelToLcfGeneratorDictionary.Values)
                    {
                        lcfGenerator.FinalizeFile();
                    }

                    // Raised only after every file is finalized, so a listener may read the files
                    // as soon as it hears this.
                    RaiseFinishedRenderingPlaylistItemEvent(new FinishedRenderingPlaylistItemEventArgs { CachedLcfItemReferences = lcfItemReferences });
                }
                catch (Exception ex)
                {
                    RaiseFailedRenderingEvent(new FailedRenderingEventArgs { Exception = ex});
                }
                finally
                {
                    foreach (var lcfGenerator in panelToLcfGeneratorDictionary.Values)
                    {
                        lcfGenerator.Dispose();
                    }
                }
            };

            // Handles each decoded frame: it is written to every panel's temporary file, progress
            // is updated, and the frame is disposed in every path that does not throw.
            frameGrabber.FrameGrabbed += (sender, e) =>
            {
                try
                {
                    // Summed frame by frame; progress is this sum over the grabber's
                    // TotalDuration.
                    elapsedTime += e.Duration;
                    processedFrames += 1;

                    // Adds one image per panel to the temporary files, each taking this frame's
                    // duration.
                    RenderImage(e.Frame, wallData, wallOffset, panelToLcfGeneratorDictionary, e.Duration);
                    UpdateProgress(elapsedTime, frameGrabber.TotalDuration);

                    // The first frame and every 200th frame go to the preview as a copy; every frame
                    // is disposed here.
                    if (processedFrames % 200 == 0 || processedFrames == 1)
                    {
                        UpdateFrameProgress(e.Frame);
                        e.Frame.Dispose();
                    }
                    else
                    {
                        e.Frame.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Fire and forget is required here, because using the current thread of
                    // the frameGrabber to cancel it, will throw a ThreadAbortException by the FFMpeg wrapper.
                    SystemServices.Dispatchers[Common.Dispatch.DispatcherId.Slicer].BeginInvoke(new Action(frameGrabber.Dispose));
                    // ElapsedTime is built with FromMilliseconds from the summed durations up to
                    // and including the failed frame.
                    RaiseFailedFrameGrabbingEvent(new FailedFrameGrabbingPlaylistItemEventArgs { ElapsedTime = TimeSpan.FromMilliseconds(elapsedTime), FileLocation = playlistItem.Location, Exception = ex  });
                    RaiseFailedRenderingEvent(new FailedRenderingEventArgs { Exception = ex});
                }
            };

            // On cancel, the temporary generators are disposed without FinalizeFile, and listeners
            // receive the cancelled event instead of the finished one.
            frameGrabber.GrabbedCancelled += (sender, e) =>
            {
                foreach (var lcfGenerator in panelToLcfGeneratorDictionary.Values)
                {
                    lcfGenerator.Dispose();
                }
                RaiseCancelledRenderingPlaylistItemEvent(EventArgs.Empty);
            };

            // All handlers are attached above before Grab, so the first frame cannot arrive
            // unhandled.
            frameGrabber.Grab();
        }

        /// <summary>
        /// Reports progress as a fraction capped at 1.0; for example, 12.5 of 10 reports 1.0 and 5
        /// of 10 reports 0.5.
        /// </summary>
        private void UpdateProgress(double elapsedTime, double totalPlaylistItemDuration)
        {
            RaiseSlicingProgressUpdatedEvent(new SlicingProgressUpdatedEventArgs { Progress = Math.Min(1.0, elapsedTime / totalPlaylistItemDuration)});
        }

        private void UpdateFrameProgress(Bitmap bitmap)
        {
            if (bitmap == null) 
                return;
            // A clone is sent because the caller disposes the original frame straight after this
            // call.
            RaiseSlicingFrameUpdatedEvent(new SlicingFrameUpdatedEventArgs { Frame = (Bitmap)bitmap.Clone()});
        }

        /// <summary>
        /// Second phase: builds the final per-panel files from the temporary ones. The playlist's
        /// position in the list is its lcf playlist id, and it must equal the id passed to
        /// StartRenderingPlaylistItem for the same items, or the temporary file names will not
        /// match.
        /// </summary>
        public void StartRenderingPlaylists(List<Playlist> playlists)
        {
            // Maps a temporary file path to the frame references written for it, so an item that
            // repeats within the run, including across playlists, references frames already in the
            // final file instead of copying them again.
            var cache = new Dictionary<string, List<LcfItemReference>>();

            try
            {
                 for (int lcfGeneratorPlaylistId = 0; lcfGeneratorPlaylistId < playlists.Count; lcfGeneratorPlaylistId++)
                 {
                     var playlist = playlists[lcfGeneratorPlaylistId];
                     // Repetitions are expanded first, so each copy is treated as a separate item
                     // with its own neighbours.
                     var extendedPlaylist = ExpandPlaylist(playlist);

                     foreach (var item in extendedPlaylist.Items)
                     {
                         foreach (var wallPanel in wallData.WallPanels)
                         {
                             var playerPath = Path.Combine(DataController.ProjectDirectory, wallPanel.PlayerName);
                             // Built the same way as in StartRenderingPlaylistItem; since the path
                             // includes the panel's player folder, each cache entry belongs to one
                             // panel.
                             var tempFileName = Path.Combine(playerPath, Path.GetFileName(item.Location) + item.Location.GetHashCode() + lcfGeneratorPlaylistId + ".tmp");

                             // Items touched by a fade are never taken from the cache, because
                             // their frames depend on their neighbours and on cuts.
                             if (cache.ContainsKey(tempFileName) && !IsPlaylistItemInfluencedByFadingBlocks(item, extendedPlaylist))
                             {
                                 lcfGenerators[wallPanel.Id].AddItemReferencesToPlaylist(cache[tempFileName], lcfGeneratorPlaylistId);
                                 continue;
                             }

                             ReadTemporaryLcfFileAndGenerateIntoFinalLcfFile(extendedPlaylist, lcfGeneratorPlaylistId, wallPanel, item, cache, tempFileName);
                         }
                     }
                 }
            }
            catch (Exception ex)
            {
                // A failure stops all remaining playlists and items; the finished event is still
                // raised afterwards.
                RaiseFailedRenderingEvent(new FailedRenderingEventArgs{Exception = ex});
            }
            finally
            {
                // Temporary files are removed whether the build succeeded or failed.
                DeleteTemporaryLcfFiles();   
            }

            RaiseFinishedRenderingPlaylistsEvent(EventArgs.Empty);
        }

        /// <summary>
        /// True when the item itself has adjacent fading blocks, when the item before it crossfades
        /// on its right, or when the item after it crossfades on its left. Own FadeIn and FadeOut
        /// blocks are not checked here.
        /// </summary>
        private static bool IsPlaylistItemInfluencedByFadingBlocks(PlaylistItem playlistItem, Playlist playlist)
        {
            if (playlistItem.HasAdjacentFadingBlocks)
            {
                return true;
            }

            // Looked up by Id, which is why ExpandPlaylist gives each copy a distinct Id.
            var index = playlist.Items.FindIndex(item => item.Id == playlistItem.Id);

            if (index - 1 >= 0)
            {
                var previousPlaylistItem = playlist.Items[index - 1];
                if (previousPlaylistItem.FadingBlockRight.Type == FadeType.CrossFade)
                {
                    return true;
                }
            }

            // Index plus one at most the last index means there is a next item.
            if (index + 1 <= playlist.Items.Count - 1)
            {
                var nextPlaylistItem = playlist.Items[index + 1];
                if (nextPlaylistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a new playlist where an item with RepetitionCount above 1 is replaced by that
        /// many clones. For a count of 3, the first copy keeps only its left fade, the last keeps
        /// only its right fade, and the middle one keeps neither, so fades occur only at the outer
        /// edges of the run.
        /// </summary>
        private static Playlist ExpandPlaylist(Playlist playlist)
        {
            var newPlaylist = new Playlist(playlist.Id);

            foreach (var playlistItem in playlist.Items)
            {
                // Items with a count of 1 or less are added once, as the same instance, not as a
                // clone.
                if (playlistItem.RepetitionCount > 1)
                {
                    for (int i = 0; i < playlistItem.RepetitionCount; i++)
                    {
                        var newPlaylistItem = (PlaylistItem)playlistItem.Clone();
                        newPlaylistItem.RepetitionCount = 1;
                        // FindIndex matches by Id, so every copy needs an Id that is distinct
                        // within the expanded list: each appends its copy number to the Guid text.
                        newPlaylistItem.Id += i;

                        // With a count of 2, copy 0 takes this branch and copy 1 is the last copy.
                        if (i == 0)
                        {
                            newPlaylistItem.FadingBlockRight.Type = FadeType.None;
                        }
                        else if (i == playlistItem.RepetitionCount - 1)
                        {
                            newPlaylistItem.FadingBlockLeft.Type = FadeType.None;
                        }
                        else
                        {
                            newPlaylistItem.FadingBlockLeft.Type = FadeType.None;
                            newPlaylistItem.FadingBlockRight.Type = FadeType.None;
                        }

                        newPlaylist.Items.Add(newPlaylistItem);
                    }
                }
                else
                {
                    newPlaylist.Items.Add(playlistItem);
                }
            }

            return newPlaylist;
        }

        /// <summary>
        /// Appends one item's frames for one panel to that panel's final generator, reading them
        /// from the item's temporary file at lcfFilePath. Items untouched by fades are copied whole
        /// or referenced from the cache; otherwise the body is cut between fade regions and the
        /// faded or blended frames are written around it.
        /// </summary>
        private void ReadTemporaryLcfFileAndGenerateIntoFinalLcfFile(Playlist playlist, int lcfGeneratorPlaylistId, WallPanel wallPanel, PlaylistItem playlistItem, Dictionary<string, List<LcfItemReference>> cache, string lcfFilePath)
        {

            // The reader and its stream are disposed when this method returns, including on
            // exceptions.
            using (var lcfReader = lcfReaderFactory.Create())
            using (var lcfFs = new FileStream(lcfFilePath, FileMode.Open))
            {
                lcfReader.Open(lcfFs);

                if (!IsPlaylistItemInfluencedByFadingBlocks(playlistItem, playlist))
                {
                    // The caller checks the cache only for items untouched by fades, so this
                    // branch also covers a path cached during this same call sequence.
                    if (cache.ContainsKey(lcfFilePath))
                    {
                        lcfGenerators[wallPanel.Id].AddItemReferencesToPlaylist(cache[lcfFilePath], lcfGeneratorPlaylistId);
                    }
                    else
                    {
                        // Registered before copying, so later repetitions of this item reuse the
                        // offsets written now.
                        var lcfItemReferencesForPlaylistItem = new List<LcfItemReference>();
                        cache.Add(lcfFilePath, lcfItemReferencesForPlaylistItem);
                        AddTimeLinesToLcfGenerator(lcfGeneratorPlaylistId, wallPanel, lcfReader, true, lcfItemReferencesForPlaylistItem);
                    }
                }
                else
                {
                    // adds frames of fading out of the previous playlistitem
                    if (playlistItem.FadingBlockLeft.Type == FadeType.FadeIn || playlistItem.FadingBlockLeft.Type == FadeType.FadeOut)
                    {
                        // Reads this item's own first FadingBlockLeft.Duration milliseconds and
                        // writes them faded before the body.
                        var frames = lcfReader.GetFrames(0, playlistItem.FadingBlockLeft.Duration.TotalMilliseconds, 25, 0);
                        var fadingAlgorithm = fadingAlgorithmFactory.Create(playlistItem.FadingBlockLeft.Type);
                        frames = fadingAlgorithm.Apply(frames);

                        foreach (var frame in frames)
                        {
                            // Each faded frame is given 40 ms, which is one twenty-fifth of a
                            // second, the same 25 passed to GetFrames.
                            lcfGenerators[wallPanel.Id].AddImage(frame, 40, lcfGeneratorPlaylistId);
                        }
                    }

                    // Worked example: duration 10000 ms, a left fade of 1000 ms and a
                    // right fade of 500 ms give cutFromStart 1000 and a body of 8500 ms.
                    double cutFromStart = 0;
                    double durationOfPlaylistItem = playlistItem.InventoryItem.Duration.TotalMilliseconds;
                    // check if previous playlistitem fades out with adjacent fade
                    var index = playlist.Items.FindIndex(item => item.Id == playlistItem.Id);
                    // Set when the previous item's right block is a crossfade; its blended frames
                    // were written with that item, so they must not be written again here.
                    var previousPlaylistItemHasAdjacentFading = index - 1 >= 0 && playlist.Items[index - 1].FadingBlockRight.Type == FadeType.CrossFade;

                    if (previousPlaylistItemHasAdjacentFading)
                    {
                        // Crossfade example: a previous right crossfade of 500 ms on a 10000 ms
                        // item gives cutFromStart 500 and leaves 9500 ms.
                        cutFromStart = playlist.Items[index - 1].FadingBlockRight.Duration.TotalMilliseconds;
                        durationOfPlaylistItem -= playlist.Items[index - 1].FadingBlockRight.Duration.TotalMilliseconds;
                    }

                    // cut fadingblock left
                    if (playlistItem.FadingBlockLeft.Type == FadeType.FadeIn || playlistItem.FadingBlockLeft.Type == FadeType.FadeOut  || playlistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                    {
                        // Own left fade frames were written above (FadeIn or FadeOut) or belong to
                        // a blend (CrossFade), so they are skipped in the body. If both this and
                        // the previous crossfade apply, both durations are subtracted and this one
                        // sets the start.
                        cutFromStart = playlistItem.FadingBlockLeft.Duration.TotalMilliseconds;
                        durationOfPlaylistItem -= playlistItem.FadingBlockLeft.Duration.TotalMilliseconds;
                    }

                    // cut duration of fading
                    if (playlistItem.FadingBlockRight.Type == FadeType.FadeIn || playlistItem.FadingBlockRight.Type == FadeType.FadeOut)
                    {
                        // These frames are written after the body with the right fade applied.
                        durationOfPlaylistItem -= playlistItem.FadingBlockRight.Duration.TotalMilliseconds;
                    }
                    else
                    {
                        // cut duration of adjacent fading
                        var nextPlaylistItemHasAdjacentFading = index + 1 < playlist.Items.Count && playlist.Items[index + 1].FadingBlockLeft.Type == FadeType.CrossFade;
                        // The next item's left crossfade wins over this item's own right block, so
                        // the duration subtracted here equals the one blended below.
                        var fadingBlock = playlistItem.FadingBlockRight;
                        if (nextPlaylistItemHasAdjacentFading)
                        {
                            fadingBlock = playlist.Items[index + 1].FadingBlockLeft;
                        }
                        // A right crossfade of the last item has no partner and is left out.
                        if (fadingBlock.Type == FadeType.CrossFade && index + 1 < playlist.Items.Count)
                        {
                            durationOfPlaylistItem -= fadingBlock.Duration.TotalMilliseconds;
                        }
                    }

                    // Only frames inside the window from cutFromStart to cutFromStart plus
                    // durationOfPlaylistItem are copied, keeping their own frame durations. They
                    // are not cached, since the window depends on the neighbours.
                    var itemReferences = lcfReader.GetItemReferences(cutFromStart, durationOfPlaylistItem, 0);
                    foreach (var itemReference in itemReferences)
                    {
                        var image = lcfReader.GetImage(itemReference);
                        lcfGenerators[wallPanel.Id].AddImage(image, itemReference.FrameDuration, lcfGeneratorPlaylistId);
                    }

                    // add frames of fading out of the next playlistitem, cut first part
                    if (playlistItem.FadingBlockRight.Type == FadeType.FadeIn || playlistItem.FadingBlockRight.Type == FadeType.FadeOut)
                    {
                        // The fade covers the last FadingBlockRight.Duration of the item; for
                        // example, 10000 ms with a 1000 ms fade starts at 9000 ms.
                        var cutFrom = playlistItem.InventoryItem.Duration - playlistItem.FadingBlockRight.Duration;
                        var frames = lcfReader.GetFrames(cutFrom.TotalMilliseconds, playlistItem.FadingBlockRight.Duration.TotalMilliseconds, 25, 0);
                        var fadingAlgorithm = fadingAlgorithmFactory.Create(playlistItem.FadingBlockRight.Type);
                        frames = fadingAlgorithm.Apply(frames);

                        foreach (var frame in frames)
                        {
                            lcfGenerators[wallPanel.Id].AddImage(frame, 40, lcfGeneratorPlaylistId);
                        }
                    }
                    else
                    {
                        // blend duration of adjacent fading of current item and next item
                        index = playlist.Items.FindIndex(item => item.Id == playlistItem.Id);
                        // Must choose the same block as the duration cut above, so the body and
                        // the blend meet without a gap or an overlap.
                        var nextPlaylistItemHasAdjacentFading = index + 1 < playlist.Items.Count && playlist.Items[index + 1].FadingBlockLeft.Type == FadeType.CrossFade;
                        var fadingBlock = playlistItem.FadingBlockRight;
                        if (nextPlaylistItemHasAdjacentFading)
                        {
                            fadingBlock = playlist.Items[index + 1].FadingBlockLeft;
                        }
                        // The next item must exist; a right crossfade of the last item writes no
                        // blend.
                        if (fadingBlock.Type == FadeType.CrossFade && index + 1 < playlist.Items.Count)
                        {
                            var nextItem = playlist.Items[index + 1];
                            // When the next item has the same location, its temporary file is the
                            // same one, so the open reader serves both sides of the blend.
                            ILcfReader otherLcfReader = lcfReader;
                            try
                            {
                                if (playlistItem.Location != nextItem.Location)
                                {
                                    otherLcfReader = lcfReaderFactory.Create();
                                    var path = Path.Combine(DataController.ProjectDirectory, wallPanel.PlayerName);
                                    // The next item's temporary file, named as in
                                    // StartRenderingPlaylistItem for the same panel and playlist
                                    // id.
                                    var tempFileName = Path.Combine(path, Path.GetFileName(nextItem.Location) + nextItem.Location.GetHashCode() + lcfGeneratorPlaylistId + ".tmp");
                                    var otherLcfFs = new FileStream(tempFileName, FileMode.Open);
                                    otherLcfReader.Open(otherLcfFs);
                                }

                                var adjacentFadingAlgorithm = fadingAlgorithmFactory.Create(FadeType.CrossFade);
                                // For example, a 10000 ms item and a 500 ms crossfade blend this
                                // item's frames from 9500 to 10000 ms with the next item's first
                                // 500 ms.
                                var cutFrom = playlistItem.InventoryItem.Duration.TotalMilliseconds - fadingBlock.Duration.TotalMilliseconds;
                                var currentFrames = lcfReader.GetFrames(cutFrom, fadingBlock.Duration.TotalMilliseconds, 25, 0);
                                var nextFrames = otherLcfReader.GetFrames(0, fadingBlock.Duration.TotalMilliseconds, 25, 0);

                                // Both lists are read with the same duration and rate, and the
                                // blended result is written once, here, for both items.
                                var frames = adjacentFadingAlgorithm.Apply(currentFrames, nextFrames);

                                foreach (var frame in frames)
                                {
                                    lcfGenerators[wallPanel.Id].AddImage(frame, 40, lcfGeneratorPlaylistId);
                                }
                            }
                            finally
                            {

                                // Only a reader created here for a different file is disposed; the
                                // shared reader is disposed by the using above.
                                if (playlistItem.Location != nextItem.Location && otherLcfReader != null)
                                    otherLcfReader.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every frame of every timeline in the reader into the panel's final generator for
        /// the given playlist. When makeCache is true, it records each frame's duration and the
        /// offset AddImage returns, so later repetitions can reference the same frames.
        /// </summary>
        private void AddTimeLinesToLcfGenerator(int playlistId, WallPanel wallPanel, ILcfReader lcfReader, bool makeCache,
            ICollection<LcfItemReference> lcfItemReferencesForPlaylistItem)
        {
            foreach (var timeLine in lcfReader.Timelines)
            {
                foreach (var itemReference in timeLine.ItemReferences)
                {
                    var bytes = lcfReader.GetImage(itemReference);
                    var frameOffset = lcfGenerators[wallPanel.Id].AddImage(bytes, itemReference.FrameDuration, playlistId);

                    if (makeCache)
                    {
                        // A new reference is stored, pointing to the frame's place in the final
                        // file rather than in the temporary one.
                        lcfItemReferencesForPlaylistItem.Add(new LcfItemReference { FrameDuration = itemReference.FrameDuration, FrameOffsetInFile = frameOffset });
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every .tmp file in the project directory and all its subfolders, so any .tmp
        /// file there is removed, not only those made here. Each failed deletion, and a failure to
        /// list the files, is ignored.
        /// </summary>
        private void DeleteTemporaryLcfFiles()
        {
            try
            {
                var directory = new DirectoryInfo(DataController.ProjectDirectory);
                var files = directory.GetFiles("*.tmp", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    try
                    {
                        file.Delete();
                    }
                    catch
                    {
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Requires a prior StartRenderingPlaylistItem, since the grabber is created there; the
        /// grabber's GrabbedCancelled handler then disposes the temporary generators and raises the
        /// cancelled event.
        /// </summary>
        public void CancelRenderingPlaylistItem()
        {
            frameGrabber.Cancel();
        }

        /// <summary>
        /// Cuts one frame into each panel's region and appends it to that panel's temporary
        /// generator. The frame is first resized to the wall offset's size in pixels at the panel's
        /// pitch, then the panel's rectangle, moved by the offset, is cut out of it.
        /// </summary>
        private static void RenderImage(Bitmap bitmap, WallData wallData, WallOffset wallOffset, 
            Dictionary<string, ILcfGenerator> lcfGenerators, double frameDuration)
        {
            if (bitmap == null)
                return;

            // Panels with equal pitch share one resized bitmap; for example, three panels with
            // pitches 2.5, 2.5 and 4 need two resizes per frame.
            var pitchedBitmaps = new Dictionary<double, Bitmap>();
            foreach (var wallPanel in wallData.WallPanels)
            {
                WallOffset pitchedWallOffset = CalculatePitchedWallOffset(wallOffset, wallPanel.Pitch);

                WallPanel pitchedWallPanel = CalculatePitchedWallPanel(wallPanel);
                Bitmap pitchedBitmap;

                if (pitchedBitmaps.ContainsKey(pitchedWallPanel.Pitch))
                {
                    pitchedBitmap = pitchedBitmaps[pitchedWallPanel.Pitch];
                }
                else
                {
                    // The target size is the wall offset's size over the pitch; for example, 2000
                    // by 1000 at pitch 2.5 gives 800 by 400.
                    pitchedBitmap = RenderHelper.ResizeBitmap(bitmap, (int)pitchedWallOffset.Size.Width, (int)pitchedWallOffset.Size.Height);
                    pitchedBitmaps.Add(wallPanel.Pitch, pitchedBitmap);
                }

                var cutArea = CalculateCutAreaFromWallPanelForImage(pitchedWallPanel, pitchedWallOffset);
                var data = RenderHelper.GetByteArrayForSelectedArea(pitchedBitmap, cutArea);
                // frameDuration is in seconds here; for example, 0.04 s becomes 40 ms.
                var durationInMilliSeconds = (ushort)TimeSpan.FromSeconds(frameDuration).TotalMilliseconds;

                // Temporary files are always written with playlist id 0; the playlist id is
                // applied only when the frames are copied into the final files.
                lcfGenerators[wallPanel.Id].AddImage(data, durationInMilliSeconds, 0);
            }

            // The resized bitmaps serve only this frame.
            foreach (var resizedBitmap in pitchedBitmaps.Values)
            {
                resizedBitmap.Dispose();
            }
        }

        /// <summary>
        /// Works on a clone, so the caller's offset keeps its unscaled values; size and offset are
        /// both divided by the pitch.
        /// </summary>
        private static WallOffset CalculatePitchedWallOffset(WallOffset wallOffset, double pitch)
        {
            var pitchedWallOffset = (WallOffset) wallOffset.Clone();
            pitchedWallOffset.Size = new Size {Width = pitchedWallOffset.Size.Width / pitch, Height = pitchedWallOffset.Size.Height / pitch};
            pitchedWallOffset.Offset = pitchedWallOffset.Offset / pitch;
            return pitchedWallOffset;
        }

        /// <summary>
        /// Divides position and size by the panel's own pitch, on a clone; for example, X 500 at
        /// pitch 2.5 becomes 200. Pitch itself is unchanged.
        /// </summary>
        private static WallPanel CalculatePitchedWallPanel(WallPanel wallPanel)
        {
            var pitchedWallPanel = (WallPanel) wallPanel.Clone();
            pitchedWallPanel.X = pitchedWallPanel.X/pitchedWallPanel.Pitch;
            pitchedWallPanel.Y = pitchedWallPanel.Y/pitchedWallPanel.Pitch;
            pitchedWallPanel.Width = pitchedWallPanel.Width/pitchedWallPanel.Pitch;
            pitchedWallPanel.Height = pitchedWallPanel.Height/pitchedWallPanel.Pitch;
            return pitchedWallPanel;
        }

        /// <summary>
        /// The panel rectangle is moved by the negative offset, into the coordinates of the resized
        /// frame; for example, a panel at (200, 0) with offset (40, 10) is cut from (160, -10).
        /// </summary>
        private static Rect CalculateCutAreaFromWallPanelForImage(WallPanel wallPanel, WallOffset wallOffset)
        {
            var cutArea = new Rect(wallPanel.X, wallPanel.Y, wallPanel.Width, wallPanel.Height);
            cutArea.Offset(wallOffset.Offset*-1);
            return cutArea;
        }

        /// <summary>
        /// Each raise helper copies the event to a local before testing it, so a handler removed
        /// between the test and the call does not cause a null invocation.
        /// </summary>
        private void RaiseFinishedRenderingPlaylistItemEvent(FinishedRenderingPlaylistItemEventArgs e)
        {
            var handler = FinishedRenderingPlaylistItem;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseCancelledRenderingPlaylistItemEvent(EventArgs e)
        {
            var handler = CancelledRenderingPlaylistItem;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseSlicingProgressUpdatedEvent(SlicingProgressUpdatedEventArgs e)
        {
            var handler = SlicingProgressUpdated;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseSlicingFrameUpdatedEvent(SlicingFrameUpdatedEventArgs e)
        {
            var handler = SlicingFrameUpdated;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseFinishedRenderingPlaylistsEvent(EventArgs e)
        {
            var handler = FinishedRenderingPlaylists;

            if(handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseFailedRenderingEvent(FailedRenderingEventArgs e)
        {
            var handler = FailedRendering;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseFailedFrameGrabbingEvent(FailedFrameGrabbingPlaylistItemEventArgs e)
        {
            var handler = FailedFrameGrabbingPlaylistItem;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Removes all subscribers, then disposes the temporary generators of each item still
        /// registered since the last StartRendering.
        /// </summary>
        public override void Dispose()
        {
            Common.Utilities.UnsubscribeAllEventHandlers(this);

            foreach (var dictionary in playlistItemLcfGenerators.Values)
            {
                foreach (var generator in dictionary.Values)
                {
                    generator.Dispose();
                }
            }
        }
    }
}
