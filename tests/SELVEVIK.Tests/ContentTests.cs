/*
 * Drives the program's MainController through whole user workflows on real video files and checks
 * the events it raises. xUnit makes a new instance for each test, so each test gets its own
 * temporary folder and a controller whose new project already exists. The constructor subscribes
 * handlers that keep the last selected playlist and the last added wall panel in fields, so
 * helpers and tests can read them. The helpers Import, Add and Video build inventory items and
 * playlist entries. Next subscribes to an event, runs a command and waits for the first arguments
 * that event delivers. Dispose releases the controller and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Slicer;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;
using Xunit;

namespace SELVEVIK.Tests
{
    /// <summary>
    /// Jobs 2, 3, 4, 7, 8, 9 and 12 through MainController, built and started as the program builds it
    /// (App.OnStartup) and starts it (MainWindow: a new project), on short videos made with ffmpeg. Its events
    /// arrive on the UI dispatcher.
    /// </summary>
    public class ContentTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each instance has a unique folder;
        /// Dispose deletes it recursively, together with the videos and project files written into
        /// it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly MainController main;
        /// <summary>
        /// The playlist most recently reported by PlaylistSelectionChanged; Add and several tests
        /// pass its Id to the controller.
        /// </summary>
        private Playlist selected;
        /// <summary>
        /// The wall panel most recently reported by WallPanelAdded; the preview test takes it as
        /// the project's default panel.
        /// </summary>
        private WallPanel panel;

        public ContentTests()
        {
            Start.Once();
            Directory.CreateDirectory(folder);
            main = new MainController();
            // These handlers are attached before CreateProject, so the new project's first
            // selected playlist and default panel already fill the fields when a test starts.
            main.PlaylistSelectionChanged += (s, e) => selected = e.Playlist;
            main.WallPanelAdded += (s, e) => panel = e.WallPanel;
            // The lambda adapts h to the event's own handler type, and the constructor blocks
            // until ProjectCreated arrives.
            Next<EventArgs>(h => main.ProjectCreated += (s, e) => h(s, e), main.CreateProject);
        }

        public void Dispose()
        {
            // The controller is disposed through the Logic dispatcher's Invoke rather than on the
            // test thread, and only then is the folder deleted.
            SystemServices.Dispatchers[DispatcherId.Logic].Invoke(main.Dispose);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NewProjectWithoutSavingHasOneSelectedPlaylistTheDefaultPanelAndPlayer()
        {
            var playlists = new List<Playlist>();
            var selections = new List<Playlist>();
            var panels = new List<WallPanel>();
            var players = new List<NetworkConfiguration>();
            main.PlaylistCreated += (s, e) => playlists.Add(e.Playlist);
            main.PlaylistSelectionChanged += (s, e) => selections.Add(e.Playlist);
            main.WallPanelAdded += (s, e) => panels.Add(e.WallPanel);
            main.NetworkConfigurationAdded += (s, e) => players.Add(e.NetworkConfiguration);
            // The handlers above are attached after the constructor's project was created, so the
            // lists hold only the events of this second creation; Single throws unless exactly one
            // of each arrived.
            Next<EventArgs>(h => main.ProjectCreated += (s, e) => h(s, e), () => main.ExecuteSaveWorkflow(new SaveWorkflowPackage { FinishedAction = SaveWorkflowPackage.Action.New }));

            Assert.Equal(playlists.Single().Id, selections.Single().Id);
            Assert.Equal("Output1", panels.Single().PlayerName);
            Assert.Equal(("127.0.0.1", (ushort)80), (players.Single().Address, players.Single().Port));
        }

        [Fact]
        public void InventoryImportsRelinksAndRemovesItems()
        {
            // Video("a", 2) renders 2 s at 25 fps and 64 x 32 pixels, so the item must report
            // exactly those values.
            var item = Import(Video("a", 2));
            Assert.Equal((TimeSpan.FromSeconds(2), "25", new System.Drawing.Size(64, 32)), (item.Duration, item.FramesPerSecond, item.Resolution));
            Next<EventArgs>(h => main.InventoryItemImportFailed += (s, e) => h(s, e), () => main.ImportInventoryItem(Path.Combine(folder, "missing.wmv"), Thumbnail()));
            // A second import of a location that is already in the inventory must fail as well,
            // just as the missing file does.
            Next<EventArgs>(h => main.InventoryItemImportFailed += (s, e) => h(s, e), () => main.ImportInventoryItem(item.Location, Thumbnail()));

            var moved = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "moved")).FullName, "a.wmv");
            File.Move(item.Location, moved);
            // The file is moved first, so relinking the item to the new path raises
            // InventoryItemChanged with the updated item.
            item = Next<InventoryItemChangedEventArgs>(h => main.InventoryItemChanged += h, () => main.UpdateInventoryItemLocationAndAllMissing(item, moved)).InventoryItem;
            Assert.Equal(moved, item.Location);

            var used = Add(Import(Video("b", 1))).InventoryItem;
            // Item b is used by the selected playlist, so removing it reports that playlist
            // instead of removing the item; item a is unused and is removed.
            Assert.Equal(selected.Id, Next<InventoryItemRemovedIsInUseEventArgs>(h => main.InventoryItemRemovedIsInUse += h, () => main.RemoveInventoryItem(used)).Playlists.Single().Id);
            Assert.Equal(item.Id, Next<InventoryItemRemovedEventArgs>(h => main.InventoryItemRemoved += h, () => main.RemoveInventoryItem(item)).InventoryItem.Id);
        }

        [Fact]
        public void PlaylistEditsAreUndoneAndRedone()
        {
            var first = Add(Import(Video("a", 1)));
            // The playlist has 1 s of item a plus 2 s of item b, so the total is 3 s.
            var playlist = Next<CumulativeDurationUpdateEventArgs>(h => main.CumulativeDurationUpdate += h, () => main.AddInventoryItemToPlaylist(selected.Id, Import(Video("b", 2)))).Playlist;
            Assert.Equal(TimeSpan.FromSeconds(3), playlist.TotalDuration);
            first.RepetitionCount = 3;
            // Repeating a 1 s item three times gives 3 + 2 = 5 s.
            Assert.Equal(TimeSpan.FromSeconds(5), Next<CumulativeDurationUpdateEventArgs>(h => main.CumulativeDurationUpdate += h, () => main.UpdatePlaylistItem(first)).Playlist.TotalDuration);
            // Moving item a to index 1 puts item b first, so the expected order is b, a.
            var moved = Next<PlaylistItemAddedToPlaylistEventArgs>(h => main.PlaylistItemAddedToPlaylist += h, () => main.SetPlaylistItemAtIndex(first, 1)).Playlist;
            Assert.Equal(new[] { playlist.Items[1].Id, first.Id }, moved.Items.Select(i => i.Id));
            moved.Name = "Show";
            Assert.Equal("Show", Next<PlaylistChangedEventArgs>(h => main.PlaylistChanged += h, () => main.ChangePlaylistName(moved)).Playlist.Name);

            var created = new List<Playlist>();
            main.PlaylistCreated += (s, e) => created.Add(e.Playlist);
            Next<PlaylistSelectionChangedEventArgs>(h => main.PlaylistSelectionChanged += h, main.AddPlaylist);
            // Removing the renamed playlist moves the selection to the playlist with Id 2.
            Assert.Equal(2, Next<PlaylistSelectionChangedEventArgs>(h => main.PlaylistSelectionChanged += h, () => main.RemovePlaylist(moved)).Playlist.Id);
            created.Clear();
            Next<EventArgs>(h => main.UndoPlaylistEditorEnd += (s, e) => h(s, e), main.UndoPlaylistEditor);
            // Undo raises PlaylistCreated first for a playlist of two items and then for one of
            // none.
            Assert.Equal(new[] { 2, 0 }, created.Select(p => p.Items.Count));
            created.Clear();
            Next<EventArgs>(h => main.RedoPlaylistEditorEnd += (s, e) => h(s, e), main.RedoPlaylistEditor);
            // Redo raises PlaylistCreated only for the playlist with Id 2.
            Assert.Equal(new[] { 2 }, created.Select(p => p.Id));
        }

        [Fact]
        public void ACrossfadeIsOfferedSetAndKeptWhenAnItemIsInsertedBeforeIt()
        {
            Add(Import(Video("a", 2)));
            var second = Add(Import(Video("b", 2)));
            // The left side of the second item follows another item, so a crossfade is among the
            // allowed fade types.
            Assert.Contains(FadeType.CrossFade, Next<PlaylistItemFadingBlockChangingEventArgs>(h => main.PlaylistItemFadingBlockChanging += h, () => main.GetConfigurablesForFadingBlock(second, FadeSide.Left)).AllowedFadeTypes);
            second.FadingBlockLeft = new FadingBlock { Type = FadeType.CrossFade, Duration = TimeSpan.FromSeconds(1) };
            // The 1 s crossfade overlaps the two 2 s items: 2 + 2 − 1 = 3 s.
            Assert.Equal(TimeSpan.FromSeconds(3), Next<CumulativeDurationUpdateEventArgs>(h => main.CumulativeDurationUpdate += h, () => main.UpdatePlaylistItem(second)).Playlist.TotalDuration);
            // Inserting item c at index 0 shifts the crossfaded item to index 2, and its left fade
            // must survive the shift.
            var playlist = Next<PlaylistItemAddedToPlaylistEventArgs>(h => main.PlaylistItemAddedToPlaylist += h, () => main.AddInventoryItemToPlaylist(selected.Id, Import(Video("c", 2)), 0)).Playlist;
            Assert.Equal(FadeType.CrossFade, playlist.Items[2].FadingBlockLeft.Type);
        }

        [Fact]
        public void PreviewPlaysSeeksPausesStopsAndPlacesThePlaylistOnThePanels()
        {
            Add(Import(Video("a", 1)));
            var second = Add(Import(Video("b", 1)));
            Assert.Equal(2, Next<StartPlayingPreviewEventArgs>(h => main.StartPlayingPreview += h, main.PlayPreview).Playlist.Items.Count);
            // Seeking to the second item starts it 1 s in, which is the length of the first item.
            Assert.Equal(TimeSpan.FromSeconds(1), Next<StartPlayingPlaylistItemEventArgs>(h => main.StartPlayingPlaylistItem += h, () => main.SeekToPlaylistItem(second)).SeekTimeInSeconds);
            Next<EventArgs>(h => main.PausePlayingPreview += (s, e) => h(s, e), main.PausePreview);
            // After a pause, PlayPreview must raise ContinuePlayingPreview rather than start the
            // preview over.
            Next<EventArgs>(h => main.ContinuePlayingPreview += (s, e) => h(s, e), main.PlayPreview);
            Next<EventArgs>(h => main.StopPlayingPreview += (s, e) => h(s, e), main.StopPreview);

            var one = panel;
            var two = Next<WallPanelAddedEventArgs>(h => main.WallPanelAdded += h, main.AddWallPanel).WallPanel;
            (one.X, one.Y, two.X, two.Y) = (300, 60, 600, 120);
            main.UpdateWallPanel(one);
            main.UpdateWallPanel(two);
            var offset = new WallOffset { PlaylistId = selected.Id };
            main.SetWallOffset(offset);
            main.SetPreviewMode(PreviewMode.Enabled);
            // Preview mode is enabled first, and then the virtual frame is sized from the two
            // panels.
            offset = Next<WallOffsetChangedEventArgs>(h => main.WallOffsetChanged += h, () => main.AutoSizeVirtualFrame(offset)).WallOffset;
            // The offset is the smaller X and Y of the two panels, (300, 60); the asserted size is
            // the one the controller derives from the panels.
            Assert.Equal((new Vector(300, 60), new Size(420, 276)), (offset.Offset, offset.Size));
            offset.Offset = new Vector(0, 20);
            Assert.Equal(offset, Next<WallOffsetChangedEventArgs>(h => main.WallOffsetChanged += h, () => main.SetWallOffset(offset)).WallOffset);
        }

        [Fact]
        public void ProjectIsSavedRenderedAndLoaded()
        {
            Add(Import(Video("a", 1)));
            var second = Next<WallPanelAddedEventArgs>(h => main.WallPanelAdded += h, main.AddWallPanel).WallPanel;
            // A package with nothing set only asks whether to save, and the next two calls fill in
            // the answers the controller asks for.
            var package = Next<SaveWorkflowPackageEventArgs>(h => main.AskForSaveWanted += h, () => main.ExecuteSaveWorkflow(new SaveWorkflowPackage())).Package;
            package.SaveWanted = true;
            package = Next<SaveWorkflowPackageEventArgs>(h => main.AskForSaveLocation += h, () => main.ExecuteSaveWorkflow(package)).Package;
            package.Location = folder;
            package.Name = "show";
            var project = Path.Combine(folder, "show", "show.lcp");
            // With a location and a name set, the project is written to folder/show/show.lcp, the
            // path becomes the first recent project, and a .lsc file is written next to it.
            Assert.Equal(project, Next<RecentProjectsChangedEventArgs>(h => main.RecentProjectsChanged += h, () => main.ExecuteSaveWorkflow(package)).RecentProjects[0]);
            Assert.True(File.Exists(Path.ChangeExtension(project, ".lsc")));

            // Two panels of one player would write one .lcf: rendering fails and closes the file it opened.
            second.PlayerName = "Output1";
            main.UpdateWallPanel(second);
            Next<FailedRenderingEventArgs>(h => main.FailedRendering += h, () => main.StartRendering("show"));
            second.PlayerName = "Output2";
            main.UpdateWallPanel(second);
            Next<EventArgs>(h => main.FinishedRendering += (s, e) => h(s, e), () => main.StartRendering("show"));
            // With distinct players, rendering writes show.lcf into a subfolder named after each
            // player.
            Assert.True(new[] { "Output1", "Output2" }.All(p => File.Exists(Path.Combine(folder, "show", p, "show.lcf"))));

            var items = new List<InventoryItem>();
            var playlists = new List<Playlist>();
            var panels = new List<WallPanel>();
            // These handlers are attached after rendering, so the lists hold only what loading the
            // project raises.
            main.InventoryItemAddedSuccesfully += (s, e) => items.Add(e.Item);
            main.PlaylistCreated += (s, e) => playlists.Add(e.Playlist);
            main.WallPanelAdded += (s, e) => panels.Add(e.WallPanel);
            Next<EventArgs>(h => main.ProjectLoaded += (s, e) => h(s, e), () => main.LoadProject(project));
            Assert.Equal(Path.Combine(folder, "a.wmv"), playlists.Single().Items.Single().Location);
            Assert.True(items.Single().IsFound && items.Single().Thumbnail != null);
            Assert.Equal(2, panels.Count);
            // Loading a path that does not exist fails, and the failure reason must say so.
            Assert.Contains("does not exist", Next<LoadingProjectFailedEventArgs>(h => main.LoadingProjectFailed += h, () => main.LoadProject(project + ".missing")).Reason);
        }

        private InventoryItem Import(string video)
        {
            // The method waits for the successful import and returns the new inventory item.
            return Next<InventoryItemAddedEventArg>(h => main.InventoryItemAddedSuccesfully += h, () => main.ImportInventoryItem(video, Thumbnail())).Item;
        }

        private PlaylistItem Add(InventoryItem item)
        {
            // The item is appended to the currently selected playlist, and the method returns the
            // new playlist entry.
            return Next<PlaylistItemAddedToPlaylistEventArgs>(h => main.PlaylistItemAddedToPlaylist += h, () => main.AddInventoryItemToPlaylist(selected.Id, item)).PlaylistItem;
        }

        private static BitmapSource Thumbnail()
        {
            // With the test imaging types, Create ignores the stream and the options, so an empty
            // stream is enough to get a frame.
            return BitmapFrame.Create(Stream.Null, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }

        /// <summary>
        /// Makes a 25 fps WMV of 64 x 32 pixels with Debian's ffmpeg.
        /// </summary>
        private string Video(string name, int seconds)
        {
            var path = Path.Combine(folder, name + ".wmv");
            // lavfi's testsrc generates a synthetic 64 x 32 pattern at 25 fps, -t cuts it to the
            // given seconds, and wmv2 encodes it. The path is quoted in case it contains spaces,
            // and shell execution is off, so ffmpeg is started directly from PATH.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -f lavfi -i testsrc=size=64x32:rate=25 -t {seconds} -c:v wmv2 \"{path}\"") { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
                // A nonzero exit code means the video was not made, so the test fails at once.
                Assert.Equal(0, ffmpeg.ExitCode);
            }

            return path;
        }

        /// <summary>
        /// Runs the command and returns the next event args the subscription receives.
        /// </summary>
        private static T Next<T>(Action<EventHandler<T>> subscribe, Action command)
        {
            // The handler is subscribed before the command runs, so an event raised during the
            // command is not missed. TrySetResult keeps only the first arguments, because the
            // handler is never removed and later raisings are ignored. The wait times out after 30
            // s.
            var raised = new TaskCompletionSource<T>();
            subscribe((s, e) => raised.TrySetResult(e));
            command();
            Assert.True(raised.Task.Wait(TimeSpan.FromSeconds(30)), "timed out waiting for " + typeof(T).Name);
            return raised.Task.Result;
        }
    }
}
