/*
 * Covers the render pipeline one part at a time: writing and reading an LCF container, grabbing
 * frames from a WMV made by ffmpeg, slicing a two-clip playlist into one LCF per wall panel,
 * choosing fade algorithms, and the wall controller's panel editing, player assignment and import.
 * Each test instance gets its own temporary folder, created in the constructor and deleted
 * recursively in Dispose, so videos and LCF files from one test never reach another. Videos are
 * made on demand by MakeVideo, which needs an ffmpeg executable on the path and fails the test on
 * a nonzero exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Slicer;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;
using Xunit;

namespace SELVEVIK.Tests
{
    /// <summary>
    /// Jobs 10 and 12 from their parts; ContentTests renders through MainController. The slicer is run
    /// on two playlist items of one file name without repetitions, the last with no fade or with a right
    /// crossfade that has no next item.
    /// </summary>
    public class RenderTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets a fresh
        /// folder name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public RenderTests()
        {
            Start.Once();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Recursive delete also removes the per-panel subfolders, the videos and the LCF files
            // written inside the folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LcfFileIsWrittenAndReadBack()
        {
            var stream = new MemoryStream();
            var generator = new LcfGeneratorFactory().Create();
            // Three timelines of 2 by 1 pixels; the 6-byte images below mean 3 bytes per pixel,
            // which is what DisplaySizeInBytes reports.
            generator.Init(stream, 3, new System.Windows.Size(2, 1));
            var first = generator.AddImage(new byte[] { 1, 2, 3, 4, 5, 6 }, 40, 0);
            // Both images go on timeline 0, lasting 40 and 100; timeline 2 only gets a reference
            // to the first image's offset and timeline 1 stays empty, giving counts 2, 0, 1.
            generator.AddImage(new byte[] { 7, 8, 9, 10, 11, 12 }, 100, 0);
            generator.AddItemReferencesToPlaylist(new List<LcfItemReference> { new LcfItemReference { FrameDuration = 40, FrameOffsetInFile = first } }, 2);
            generator.FinalizeFile();

            using (var reader = new LcfReaderFactory().Create())
            {
                // The reader gets a copy of the written bytes, so it reads from position 0
                // whatever position the generator left the stream at.
                reader.Open(new MemoryStream(stream.ToArray()));
                Assert.Equal(6, reader.DisplaySizeInBytes);
                Assert.Equal(new[] { 2, 0, 1 }, reader.Timelines.Select(t => t.ItemReferences.Count));
                Assert.Equal(new byte[] { 7, 8, 9, 10, 11, 12 }, reader.GetImage(reader.Timelines[0].ItemReferences[1]));
                Assert.Equal(first, reader.Timelines[2].ItemReferences[0].FrameOffsetInFile);
                // At 25 fps each frame spans 40 ms, so frame 0 of the 80 ms window falls inside
                // the first image, which lasts 40.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, reader.GetFrames(0, 80, 25, 0)[0]);
                // Above 1000 fps a frame lasts under a millisecond: 2 ms hold 4 frames at 2000 fps.
                var fast = Task.Run(() => reader.GetFrames(0, 2, 2000, 0));
                // The 5 second bound turns a frame loop that never ends into a failed test rather
                // than a hung run.
                Assert.True(fast.Wait(5000) && fast.Result.Count == 4);
            }
        }

        [Fact]
        public void FrameGrabberDecodesEveryFrame()
        {
            var grabber = new FrameGrabberFactory().Create(MakeVideo());
            var frames = 0;
            var seconds = 0.0;
            var grabbed = 0;
            // Either end event sets this, so the wait returns whether the grab completes or is
            // cancelled.
            var done = new ManualResetEventSlim();
            grabber.FrameGrabbed += (s, e) =>
            {
                frames++;
                seconds += e.Duration;
                Assert.Equal(new System.Drawing.Size(64, 36), e.Frame.Size);
                // Each frame is disposed after its size check so the 25 bitmaps don't pile up
                // during the test.
                e.Frame.Dispose();
            };
            grabber.Grabbed += (s, e) => { grabbed++; done.Set(); };
            grabber.GrabbedCancelled += (s, e) => done.Set();
            grabber.Grab();

            Assert.True(done.Wait(30000));
            Assert.Equal(1, grabbed);
            Assert.Equal(25, frames);
            // 25 frames of 0.04 s each must sum to one second to six decimal places.
            Assert.Equal(1.0, seconds, 6);
            Assert.Equal(1.0, grabber.TotalDuration, 2);
        }

        [Fact]
        public void FrameGrabberStopsOnCancel()
        {
            var grabber = new FrameGrabberFactory().Create(MakeVideo());
            var frames = 0;
            var ends = new List<string>();
            var done = new ManualResetEventSlim();
            grabber.FrameGrabbed += (s, e) =>
            {
                if (++frames == 3)
                {
                    // Cancelling from inside the frame handler, at the third frame, is the case
                    // under test.
                    grabber.Cancel();
                }
            };
            grabber.Grabbed += (s, e) => { ends.Add("grabbed"); done.Set(); };
            grabber.GrabbedCancelled += (s, e) => { ends.Add("cancelled"); done.Set(); };
            grabber.Grab();

            Assert.True(done.Wait(30000));
            // The pause leaves time for a second end event to arrive, so the list must still hold
            // exactly one "cancelled".
            Thread.Sleep(200);
            Assert.Equal(new[] { "cancelled" }, ends);
            // Frames after the third are allowed, but all 25 would mean the cancel had no effect.
            Assert.InRange(frames, 3, 24);
        }

        [Theory]
        [InlineData(FadeType.None)]
        [InlineData(FadeType.CrossFade)]
        public void SlicerCutsTheVideoIntoOneLcfPerPanel(FadeType rightFade)
        {
            // A wall of 64 x 36 cm, green, then red on its left half and blue on its right half, with one
            // panel per half at pitch 2 (16 x 18 LEDs each), rendered the way RenderController drives it.
            // The green clip has the same file name in another folder.
            var wall = new WallData { Wall = new Models.Wall { Width = 64, Height = 36 } };
            foreach (var x in new[] { 0, 32 })
            {
                wall.WallPanels.Add(new WallPanel { Pitch = 2, Width = 32, Height = 36, X = x, PlayerName = "Output" + x });
                Directory.CreateDirectory(Path.Combine(folder, "Output" + x));
            }

            // One generator per panel, keyed by panel Id, each writing a single timeline of 16 by
            // 18 pixels to its player folder.
            var generators = wall.WallPanels.ToDictionary(p => p.Id, p => new LcfGeneratorFactory().Create());
            wall.WallPanels.ForEach(p => generators[p.Id].Init(File.Create(Path.Combine(folder, p.PlayerName, "show.lcf")), 1, new System.Windows.Size(16, 18)));
            var slicer = new SlicerController { DataController = new NetworkTests.Data(null) { ProjectDirectory = folder } };
            var finished = new ManualResetEventSlim();
            Exception failure = null;
            slicer.FinishedRenderingPlaylistItem += (s, e) => finished.Set();
            // Only the first exception is kept; either event sets the wait handle so a failing
            // item doesn't block for 30 seconds.
            slicer.FailedRendering += (s, e) => { failure = failure ?? e.Exception; finished.Set(); };
            slicer.StartRendering(wall, generators);
            var playlist = new Playlist(1);
            playlist.Items.Add(new PlaylistItem { Location = MakeVideo("-f lavfi -i color=green:s=64x36:r=25:d=1", "green") });
            playlist.Items.Add(new PlaylistItem { Location = MakeVideo("-f lavfi -i color=red:s=32x36:r=25:d=1 -f lavfi -i color=blue:s=32x36:r=25:d=1 -filter_complex hstack"), InventoryItem = new InventoryItem { DurationTicks = TimeSpan.TicksPerSecond } });
            playlist.Items[1].FadingBlockRight = new FadingBlock { Type = rightFade, Duration = TimeSpan.FromMilliseconds(400) };
            foreach (var item in playlist.Items)
            {
                // The handle is reset before each item so each wait only sees that item's own
                // finish.
                finished.Reset();
                slicer.StartRenderingPlaylistItem(item, new WallOffset { Size = new System.Windows.Size(64, 36), Offset = new System.Windows.Vector(0, 0) }, 0);
                Assert.True(finished.Wait(30000));
            }

            slicer.StartRenderingPlaylists(new List<Playlist> { playlist });
            // Generators are finalized only after all playlists are rendered, before any file is
            // read back.
            generators.Values.ToList().ForEach(g => g.FinalizeFile());

            Assert.Null(failure);
            // No .tmp files may remain anywhere under the folder once rendering is done.
            Assert.Empty(Directory.GetFiles(folder, "*.tmp", SearchOption.AllDirectories));
            foreach (var panel in wall.WallPanels)
            {
                using (var reader = new LcfReaderFactory().Create())
                using (var file = File.OpenRead(Path.Combine(folder, panel.PlayerName, "show.lcf")))
                {
                    reader.Open(file);
                    var references = reader.Timelines.Single().ItemReferences;
                    // Two one-second clips at 25 fps give 50 frames of 40 ms, with either right
                    // fade.
                    Assert.Equal(50, references.Count);
                    Assert.All(references, r => Assert.Equal(40, r.FrameDuration));
                    // Row 9, column 8 of a 16-wide panel at 3 bytes per pixel: byte (9 * 16 + 8) *
                    // 3 = 456, near the panel centre.
                    var pixel = (9 * 16 + 8) * 3;
                    // Reference 12 is in the first clip (frames 0 to 24), so every panel shows
                    // green: low red, high green.
                    var green = reader.GetImage(references[12]);
                    Assert.True(green[pixel] < 60 && green[pixel + 1] > 100);
                    // Reference 37 is frame 12 of the second clip, before its last 400 ms (frames
                    // 40 to 49).
                    var image = reader.GetImage(references[37]);
                    Assert.Equal(16 * 18 * 3, image.Length);
                    // The left panel (X 0) must read red and the right panel (X 32) blue, showing
                    // each got its own half of the wall.
                    Assert.True(panel.X == 0 ? image[pixel] > 200 && image[pixel + 2] < 60 : image[pixel] < 60 && image[pixel + 2] > 200);
                }
            }
        }

        [Fact]
        public void EachFadeTypeGetsItsFadingAlgorithm()
        {
            var factory = new FadingAlgorithmFactory();
            var frames = new List<byte[]> { new byte[] { 200, 100, 50 }, new byte[] { 200, 100, 50 } };
            // Fade-in starts from black, so its first frame is all zeros; fade-out ends on black,
            // so its last frame is.
            Assert.Equal(new byte[] { 0, 0, 0 }, factory.Create(FadeType.FadeIn).Apply(frames)[0]);
            Assert.Equal(new byte[] { 0, 0, 0 }, factory.Create(FadeType.FadeOut).Apply(frames)[1]);
            var left = new List<byte[]> { frames[0], frames[0], frames[0] };
            var right = new List<byte[]> { new byte[3], new byte[3], new byte[3] };
            // With three frames faded against black, the middle one is at half: 200, 100, 50
            // become 100, 50, 25.
            Assert.Equal(new byte[] { 100, 50, 25 }, factory.Create(FadeType.CrossFade).Apply(left, right)[1]);
        }

        [Fact]
        public void WallPanelEditIsFlooredToPitchAndKeptInsideTheWall()
        {
            var wall = NewWallController(out _);
            wall.AddWallPanel();
            wall.AddWallPanel();
            Assert.Equal(new[] { "Output1", "Output2" }, wall.WallData.WallPanels.Select(p => p.PlayerName));
            Assert.Equal(wall.WallData.WallPanels[0].X + 10, wall.WallData.WallPanels[1].X);

            // The edit is made on a clone and applied through UpdateWallPanel, so the stored panel
            // changes only through the controller.
            var edit = (WallPanel)wall.WallData.WallPanels[0].Clone();
            edit.Pitch = 10;
            edit.Width = 105;
            edit.Height = 58;
            edit.X = 2000;
            edit.Y = -5;
            wall.UpdateWallPanel(edit);

            var panel = wall.WallData.WallPanels[0];
            // Width 105 and height 58 are floored to multiples of pitch 10 (100 and 50), X 2000 is
            // pulled back so the panel ends at the wall's right edge, and Y -5 is raised to 0.
            Assert.Equal(new[] { 100.0, 50.0, wall.WallData.Wall.Width - 100, 0 }, new[] { panel.Width, panel.Height, panel.X, panel.Y });
        }

        [Fact]
        public void AssigningAPlayerSizesThePanelToItsResolution()
        {
            var wall = NewWallController(out var network);
            var player = new NetworkConfiguration { Id = 7, Dimension = new System.Windows.Size(30, 10) };
            // The player is added to the network data that the wall controller reads through its
            // data controller before it is assigned.
            network.NetworkData.NetworkConfigurations.Add(player);
            wall.AddWallPanel();

            wall.AssignNetworkConfiguration(wall.WallData.WallPanels[0], player);

            var panel = wall.WallData.WallPanels[0];
            Assert.Equal(7, panel.NetworkConfigurationId);
            // 30 by 10 pixels at the panel's pitch give 30 * pitch by 10 * pitch.
            Assert.Equal(new[] { 30 * panel.Pitch, 10 * panel.Pitch }, new[] { panel.Width, panel.Height });
        }

        [Fact]
        public void ImportedPanelOfAMissingPlayerIsUnassigned()
        {
            var wall = NewWallController(out _);
            var imported = new WallData { Wall = new Models.Wall() };
            // The network data holds no configuration with Id 3, so the imported reference points
            // at nothing.
            imported.WallPanels.Add(new WallPanel { NetworkConfigurationId = 3 });

            wall.ImportWallData(imported);

            Assert.False(wall.WallData.WallPanels.Single().IsNetworkConfigurationAssigned);
        }

        private static WallController NewWallController(out NetworkController network)
        {
            // The out parameter lets tests add players to the same network data the wall
            // controller sees.
            network = new NetworkController(new PlayerThreadSeparator(new PlayerController()));
            return new WallController { DataController = new NetworkTests.Data(network) };
        }

        /// <summary>
        /// Makes a one-second 25 fps WMV (64 x 36 unless the input says otherwise) with Debian's ffmpeg, named t.wmv
        /// in the folder or in the given folder inside it.
        /// </summary>
        private string MakeVideo(string input = "-f lavfi -i testsrc=size=64x36:rate=25 -t 1", string inside = "")
        {
            // CreateDirectory returns the existing folder if present; an empty inside puts t.wmv
            // directly in the test folder.
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, inside)).FullName, "t.wmv");
            // "-v error" keeps ffmpeg quiet, "-y" overwrites an earlier t.wmv, and the quotes keep
            // a temp path with spaces as one argument.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + input + " -c:v wmv2 \"" + path + "\"") { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
                Assert.Equal(0, ffmpeg.ExitCode);
            }

            return path;
        }
    }
}
