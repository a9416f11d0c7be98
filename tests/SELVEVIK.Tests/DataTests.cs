/*
 * Drives DataController together with a WallController and a NetworkController on the logic
 * dispatcher. It checks that a surface exported to a .lsc file can be imported back, that one wall
 * edit triggers one project-changed check, and that undo and redo move between wall states. Each
 * test instance gets its own temporary folder, created in the constructor and deleted with its
 * contents in Dispose. The pack-and-go test instead drives a separate PackAndGoThreadSeparator
 * directly and opens the zip it writes to check entry names and sizes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.PackAndGo;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Controllers.Wall;
using Xunit;

namespace SELVEVIK.Tests
{
    /// <summary>
    /// Jobs 5, 6 and 21 through DataController, wired to the wall and network controllers as
    /// MainController wires them, without a MediaController: DataController.CheckProjectChanged reads
    /// MediaData, so the wall and network controllers report their edits to NetworkTests.Data, and
    /// pack and go is tested from the PackAndGoThreadSeparator on.
    /// </summary>
    public class DataTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID-named folder under the temp path for each test instance, so exported
        /// surfaces and packages from different tests do not collide.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly IDispatcher logic;
        private readonly WallController wall = new WallController();
        private readonly NetworkController network;
        private readonly DataController data;

        public DataTests()
        {
            // Start.Once fills SystemServices.Dispatchers, so it must run before the Logic
            // dispatcher is read on the next line.
            Start.Once();
            logic = SystemServices.Dispatchers[DispatcherId.Logic];
            network = new NetworkController(new PlayerThreadSeparator(new PlayerController()));
            data = new DataController(new PackAndGoThreadSeparator(new PackAndGoController())) { WallController = wall, NetworkController = network };
            // One Data instance serves both the wall and the network controller, so edits reported
            // by either land on the same ProjectChangedChecks counter that
            // AspectMarkedEditChecksWhetherTheProjectChanged reads.
            wall.DataController = network.DataController = new NetworkTests.Data(network);
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The controllers are disposed on the logic dispatcher, and Invoke waits for that to
            // finish before the folder is deleted.
            logic.Invoke(() => { network.Dispose(); wall.Dispose(); data.Dispose(); });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SurfaceIsExportedAndImported()
        {
            var imported = false;
            // Set by SurfaceImported; the test expects it to be set by the time Invoke returns.
            data.SurfaceImported += (s, e) => imported = true;
            logic.Invoke(() =>
            {
                wall.AddWallPanel();
                wall.AddWallPanel();
                // ExportSurface takes a folder and a bare name; the import below reads the same
                // surface back as surface.lsc in that folder.
                data.ExportSurface(folder, "surface");
                // This third panel exists only in memory, so a count of 2 after the import shows
                // that the file's state replaced it.
                wall.AddWallPanel();
                data.ImportSurface(Path.Combine(folder, "surface.lsc"));
            });
            Assert.True(imported);
            Assert.Equal(2, wall.WallData.WallPanels.Count);
        }

        [Fact]
        public void AspectMarkedEditChecksWhetherTheProjectChanged()
        {
            var checks = 0;
            logic.Invoke(() =>
            {
                wall.AddWallPanel();
                // Read inside the same Invoke, right after the single AddWallPanel, so the
                // expected count of 1 is the check caused by that one edit.
                checks = ((NetworkTests.Data)wall.DataController).ProjectChangedChecks;
            });
            Assert.Equal(1, checks);
        }

        [Fact]
        public void WallEditIsUndoneAndRedone()
        {
            var counts = new List<int>();
            logic.Invoke(() =>
            {
                // Starts from an imported surface with no panels; the expected counts 1, 0, 1 show
                // undo returning to that empty state and redo bringing the added panel back.
                data.ExportSurface(folder, "empty");
                data.ImportSurface(Path.Combine(folder, "empty.lsc"));
                wall.AddWallPanel();
                counts.Add(wall.WallData.WallPanels.Count);
                data.UndoSurfaceConfigurator();
                counts.Add(wall.WallData.WallPanels.Count);
                data.RedoSurfaceConfigurator();
                counts.Add(wall.WallData.WallPanels.Count);
            });
            Assert.Equal(new[] { 1, 0, 1 }, counts);
        }

        [Fact]
        public void PackAndGoWritesProjectSurfaceContentAndOutputsIntoOneZip()
        {
            var media = Path.Combine(folder, "clip.wmv");
            File.WriteAllText(media, "video");
            var output = Directory.CreateDirectory(Path.Combine(folder, "Output1")).FullName;
            File.WriteAllText(Path.Combine(output, "show.lcf"), "frames");
            // This separator is not the one given to data; the test drives it directly and watches
            // only its FinishedPacking event.
            var packer = new PackAndGoThreadSeparator(new PackAndGoController());
            var finished = new ManualResetEventSlim();
            packer.FinishedPacking += (s, e) => finished.Set();

            // CreatePackage comes first and SavePackage last; the calls in between fill that one
            // package.
            packer.CreatePackage(Path.Combine(folder, "show.zip"));
            packer.SetProjectName("show");
            // missing.wmv is never written, and the expected entries hold only clip.wmv, so a
            // content file that does not exist is left out of the zip rather than ending the
            // packing.
            packer.AddContentFiles(new List<string> { media, Path.Combine(folder, "missing.wmv") });
            packer.AddOutputFolders(new List<string> { output });
            packer.AddProjectFile(new byte[] { 1 }, "show");
            packer.AddSurfaceFile(new byte[] { 2, 3 }, "show");
            packer.SavePackage();

            // Packing finishes asynchronously; the test waits up to 10 seconds for FinishedPacking
            // before opening the zip.
            Assert.True(finished.Wait(10000));
            using (var zip = new ZipFile(Path.Combine(folder, "show.zip")))
            {
                // The entry names trace to the calls: content files go under show/Content, the
                // output folder keeps its name Output1, and the project and surface bytes become
                // show.lcp and show.lsc under the project name show.
                Assert.Equal(new[] { "show/Content/clip.wmv", "show/Output1/show.lcf", "show/show.lcp", "show/show.lsc" }, zip.Cast<ZipEntry>().Select(e => e.Name));
                // The surface entry holds exactly the two bytes passed to AddSurfaceFile.
                Assert.Equal(2, zip.GetEntry("show/show.lsc").Size);
            }
        }
    }
}
