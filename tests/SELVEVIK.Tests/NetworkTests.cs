/*
 * Runs the network layer against separate panel processes started under mono on loopback ports,
 * with each test using its own ports so no two tests meet the same panel. All calls into
 * NetworkController go through the logic dispatcher: Next queues an action and waits for the first
 * event args of one type, Until polls a condition every 50 ms, and OnLogic and Stored read state
 * on that dispatcher. Panel, Online and Upload build the setup in that order: a listening process,
 * then a logged-in configuration, then wall panels with player folders handed to the controller
 * through Data. Dispose kills the processes, disposes the controller and deletes any project
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using HarmonyLib;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Firmware;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Network.Http;
using SELVEVIK.Controllers.Network.Http.Download;
using SELVEVIK.Controllers.Network.Http.Upload;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Models;
using Xunit;

namespace SELVEVIK.Tests
{
    /// <summary>
    /// Jobs 13-20 and 22 against stand-in panels (stubs/Panel) on 127.0.0.1, on ports below the range
    /// that the system hands to outgoing connections, so none is ever taken; each started the way
    /// MainController starts it. A small IDataControllerData (Data below) takes the place of
    /// DataController's upload preparation; upload and online-surface import are tested up to that interface.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// Five levels up from the test output folder, then into the built panel executable under
        /// stubs/Panel.
        /// </summary>
        private static readonly string PanelExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/Panel/bin/Debug/net48/SELVEVIK.Panel.exe");
        private readonly List<Process> panels = new List<Process>();
        private readonly IDispatcher logic;
        private readonly PlayerThreadSeparator player;
        private readonly NetworkController network;
        /// <summary>
        /// Set only by Upload; Dispose deletes the folder when it exists, and the ?? turns a test
        /// that never called Upload into a harmless Exists check.
        /// </summary>
        private string projectDirectory;

        public NetworkTests()
        {
            Start.Once();
            logic = SystemServices.Dispatchers[DispatcherId.Logic];
            player = new PlayerThreadSeparator(new PlayerController());
            network = new NetworkController(player);
        }

        public void Dispose()
        {
            // A process a test already killed has exited, so Kill is skipped for it; WaitForExit
            // makes sure each one is gone before Dispose moves on.
            panels.ForEach(p => { if (!p.HasExited) p.Kill(); p.WaitForExit(); p.Dispose(); });
            logic.Invoke(network.Dispose);
            if (Directory.Exists(projectDirectory ?? string.Empty)) Directory.Delete(projectDirectory, true);
        }

        [Fact]
        public void ConfigurationsAreAddedValidatedEditedAndRemoved()
        {
            // Next subscribes before queueing the add, so the added event is caught even if it is
            // raised at once.
            var added = Next<NetworkConfigurationAddedEventArgs>(h => network.NetworkConfigurationAdded += h, () => network.AddNetworkConfiguration("A", "127.0.0.1", 31311)).NetworkConfiguration;
            // The same address and port as an existing entry is invalid, unless that entry's own
            // id is passed, as on the next line.
            Assert.False(OnLogic(() => network.ValidateNetworkConfiguration("127.0.0.1", 31311)).Valid);
            Assert.True(OnLogic(() => network.ValidateNetworkConfiguration("127.0.0.1", 31311, added.Id)).Valid);
            Assert.True(OnLogic(() => network.ValidateNetworkConfiguration("127.0.0.1", 31312)).Valid);
            // 300 is outside the 0-255 range of an IPv4 octet, so the address is rejected.
            Assert.False(OnLogic(() => network.ValidateNetworkConfiguration("127.0.0.300", 31312)).Valid);
            Assert.Equal("127.0.0.2", OnLogic(network.GetUniqueNetworkConfigurationAddress));

            // The fields are changed on the object that the added event handed out, and that
            // object is passed back to UpdateNetworkConfiguration.
            added.Name = "B";
            added.Port = 31312;
            // The failed login to the first address may still report the entry as it was, so wait for the new port.
            var updated = Next<NetworkConfigurationUpdatedEventArgs>(h => network.NetworkConfigurationUpdated += (s, e) => { if (e.NetworkConfiguration.Port == 31312) h(s, e); }, () => network.UpdateNetworkConfiguration(added)).NetworkConfiguration;
            Assert.Equal(("B", (ushort)31312), (updated.Name, updated.Port));
            // Removal is awaited through its event before the list is checked to be empty.
            Next<NetworkConfigurationRemovedEventArgs>(h => network.NetworkConfigurationRemoved += h, () => network.RemoveNetworkConfiguration(added));
            Assert.Empty(OnLogic(() => network.NetworkData.NetworkConfigurations.ToList()));
        }

        [Fact]
        public void PanelsAreDiscoveredOnTheLoopbackAdapter()
        {
            Panel(31321, "Found 1");
            Panel(31322, "Found 2");
            // Its event carries the adapter list; Single fails if no adapter or more than one has
            // the address 127.0.0.1.
            var adapters = Next<RetrievedNetworkAdaptersEventArgs>(h => network.RetrievedNetworkAdapters += h, network.RetrieveAvailableNetworkAdapters).NetworkAdapters;
            var loopback = adapters.Single(a => a.Address == "127.0.0.1");
            // The wrapper lambda adapts Next's handler to the DiscoveredPanels event.
            Next<EventArgs>(h => network.DiscoveredPanels += (s, e) => h(s, e), () => network.DiscoverPanels(loopback));
            // Entries with a Mac are the discovered ones; their names must match the names the two
            // processes were started with.
            var found = OnLogic(() => network.NetworkData.NetworkConfigurations.Where(c => c.Mac != null).Select(c => c.Name).ToList());
            Assert.Contains("Found 1", found);
            Assert.Contains("Found 2", found);
        }

        [Fact]
        public void LoginAndStatusChecksReportThePanel()
        {
            // Started as Slave; the status must carry that role and firmware 2.3.41, which is
            // reported as needing an update.
            var panel = Panel(31331, "Status", "Slave");
            var revisions = new List<Version>();
            // StatusChecked comes from the player layer; the first revision it reports must equal
            // the one stored on the configuration.
            player.StatusChecked += (s, e) => revisions.Add(e.Revision);
            var status = Online(31331);
            Assert.Equal(("Status", Role.Slave, new Version(2, 3, 41), true), (status.Name, status.Role, status.Firmware, status.IsUpdateRequired));
            Assert.Equal((new Version(3, 0, 0), new Version(3, 0, 0)), (OnLogic(() => revisions.First()), status.Revision));

            // A wrong password raises Unauthenticated for the same configuration id.
            var refused = Next<AuthenticationEventArgs>(h => network.Unauthenticated += h, () => network.Authenticate(status, "user", "wrong"));
            Assert.Equal(status.Id, refused.NetworkConfiguration.Id);

            // Periodic checks start before the panel is killed, so a later check finds it gone and
            // clears IsOnline within Until's 30 seconds.
            logic.Invoke(network.CheckPeriodicallyNetworkConfigurations);
            panel.Kill();
            Until(() => !Stored(31331).IsOnline);
        }

        [Fact]
        public void APanelWithAChangedPasswordIsOnlineAndCanBeLoggedInTo()
        {
            // The extra arguments give this panel its own password, so the entry comes online but
            // stays unauthenticated once the status check ends.
            Panel(31332, "Changed", "Master", "changed");
            logic.Invoke(() => network.AddNetworkConfiguration("Panel", "127.0.0.1", 31332));
            Until(() => Stored(31332) is var c && c.IsOnline && !c.IsAuthenticated && !c.IsCheckingStatus);

            var user = SELVEVIK.Services.Web.AuthService.Instance.DefaultCredential.UserName;
            // Logging in uses the default credential's user name with the panel's password; the
            // stored name changes from Panel to Changed only after the login succeeds.
            logic.Invoke(() => network.Authenticate(Stored(31332), user, "changed"));
            Until(() => Stored(31332) is var c && c.IsAuthenticated && c.Name == "Changed");
        }

        [Fact]
        public void SettingsAreSentToThePanelAndARefusedNameIsReported()
        {
            Panel(31341, "Settings");
            var id = Online(31341).Id;
            logic.Invoke(() =>
            {
                // All settings are queued in one Invoke, then the periodic check reads them back;
                // Until waits until every one shows in the stored entry.
                network.SetName(id, "Renamed");
                network.SetPlayerToStandalone(id);
                network.SetModeStreaming(id);
                network.SetDhcpOff(id, "10.0.0.5", "255.255.255.0", "10.0.0.1");
                network.SetRotation90(id);
                network.SynchronizeTime(id);
                network.CheckPeriodicallyNetworkConfigurations();
            });
            Until(() => Stored(31341) is var c && c.Name == "Renamed" && c.Role == Role.Standalone && c.Mode == Mode.Streaming && !c.Dhcp && c.StaticIp == "10.0.0.5" && c.Rotation == 90);
            // Switching DHCP back on must clear the earlier static setting in the next status.
            logic.Invoke(() => network.SetDhcpOn(id));
            Until(() => Stored(31341).Dhcp);

            // An empty name is refused; the event type is the general
            // SetConfigurationFailedEventArgs, and IsType checks it is the name-specific subclass
            // carrying the message.
            var refused = Next<SetConfigurationFailedEventArgs>(h => network.SendingConfigurationToPlayerFailed += h, () => network.SetName(id, ""));
            Assert.Equal("The name must have 1 to 32 characters.", Assert.IsType<SetNameFailedEventArgs>(refused).Name);
        }

        [Fact]
        public void IdentifyIsSentAndSentFollowsAFailureToo()
        {
            var panel = Panel(31351, "Identify");
            var id = Online(31351).Id;
            var identifying = new List<bool>();
            player.StatusChecked += (s, e) => identifying.Add(e.IsIdentifying);
            // The sent event confirms the command went out, and a later status check must then
            // report IsIdentifying.
            Next<ControlCommandEventArgs>(h => network.SentControlCommandToPlayer += h, () => network.IdentifyPlayer(id));
            Until(() => OnLogic(() => identifying.Contains(true)));

            panel.Kill();
            var sent = 0;
            // Subscribed after the kill and before the second identify, so sent counts only events
            // of the failing attempt.
            network.SentControlCommandToPlayer += (s, e) => sent++;
            var failed = Next<ControlCommandFailedEventArgs>(h => network.SendingControlCommandToPlayerFailed += h, () => network.IdentifyPlayer(id));
            Assert.NotNull(failed.Exception);
            // The sent event still follows the failure, exactly once.
            Until(() => OnLogic(() => sent) == 1);
        }

        [Fact]
        public void ContentIsUploadedToTwoPanelsWithProgressAndCanBeCancelled()
        {
            // Upload gives each of the two panels a 16 MiB show.lcf together with a project and a
            // surface file.
            Upload(new[] { (31361, "Upload 1"), (31362, "Upload 2") });
            var progress = new List<double>();
            network.ProgressUploadingContent += (s, e) => progress.Add(e.TotalProgress);
            // Project, surface and output files are all uploaded, and at least one total progress
            // value strictly between 0 and 1 must be reported on the way.
            Next<EventArgs>(h => network.UploadedContent += (s, e) => h(s, e), () => network.UploadContentToPanels(UploadOptions.Project | UploadOptions.Surface | UploadOptions.Output));
            Assert.Contains(progress, p => p > 0 && p < 1);
            logic.Invoke(network.CheckStatusOfPanels);
            // After a status check both panels report playing show, the LcfFileName that Upload
            // set.
            Until(() => Stored(31361).PlayingContent == "show" && Stored(31362).PlayingContent == "show");

            var ends = new List<string>();
            network.UploadedContent += (s, e) => ends.Add("uploaded");
            network.FailedUploadingContent += (s, e) => ends.Add("failed");
            network.CancelledUploadingContent += (s, e) => ends.Add("cancelled");
            var cancel = true;
            // cancel turns false on the first progress above 0, so CancelContentUpload is called
            // only once.
            network.ProgressUploadingContent += (s, e) => { if (e.Progress > 0 && cancel) { cancel = false; network.CancelContentUpload(); } };
            logic.Invoke(() => network.UploadContentToPanels(UploadOptions.Project | UploadOptions.Surface | UploadOptions.Output));
            Until(() => ends.Count > 0);
            // The extra second lets any later uploaded or failed event arrive, so only a single
            // cancelled ending passes.
            Thread.Sleep(1000);
            Assert.Equal(new[] { "cancelled" }, OnLogic(() => ends.ToArray()));
        }

        [Fact]
        public void AnUploaderUsedAgainReportsRisingProgress()
        {
            var data = Upload(new[] { (31363, "Again") });
            var uploader = new Uploader(Stored(31363));
            var files = new[] { Path.Combine(data.ProjectDirectory, "Again", "show.lcf") };
            var progress = new List<double>();
            uploader.UploadProgressUpdate += (s, e) => progress.Add(e.PercentageCompleted);
            Next<CompletedEventArgs>(h => uploader.UploadCompleted += h, () => uploader.UploadContent(files));
            // Clearing runs on the logic dispatcher before the same Uploader runs a second time
            // and fills the list again.
            logic.Invoke(progress.Clear);
            Next<CompletedEventArgs>(h => uploader.UploadCompleted += h, () => uploader.UploadContent(files));
            var again = OnLogic(() => progress.ToArray());
            // Sorting must leave the second run's values unchanged, that is, they never decrease.
            Assert.Equal(again.OrderBy(p => p), again);
        }

        [Fact]
        public void TheSurfaceIsImportedFromTheMasterPanel()
        {
            // Before any upload has taken place, the import reports a failure that carries an
            // exception.
            Assert.NotNull(Next<FailedImportingOnlineSurfaceEventArgs>(h => network.FailedImportingOnlineSurface += h, network.ImportOnlineSurface).Exception);

            var data = Upload(new[] { (31371, "Master") });
            // Only the surface is uploaded, so the master panel holds a show.lsc to import.
            Next<EventArgs>(h => network.UploadedContent += (s, e) => h(s, e), () => network.UploadContentToPanels(UploadOptions.Surface));
            Next<EventArgs>(h => network.ImportedOnlineSurface += h, network.ImportOnlineSurface);
            // Data.ImportSurface kept the downloaded file's bytes, which must match the show.lsc
            // written for Master.
            Assert.Equal(File.ReadAllBytes(Path.Combine(data.ProjectDirectory, "Master", "show.lsc")), data.ImportedSurface);

            // A cancel right after the start ends the download as cancelled, after its completion only
            // when the small file came first.
            var downloader = new Downloader(Stored(31371));
            var ends = new List<string>();
            downloader.DownloadCompleted += (s, e) => ends.Add("completed");
            downloader.DownloadFailed += (s, e) => ends.Add("failed");
            downloader.DownloadCancelled += (s, e) => ends.Add("cancelled");
            // Started and cancelled in one Invoke, so nothing else runs between the two calls on
            // the logic dispatcher.
            logic.Invoke(() => { downloader.DownloadContent("show.lsc", Path.Combine(data.ProjectDirectory, "Downloaded")); downloader.CancelDownload(); });
            Until(() => OnLogic(() => ends.Count) > 0);
            Thread.Sleep(1000);
            // Only these two endings are accepted; a failure, or a completion with no cancel after
            // it, fails the test.
            Assert.Contains(string.Join(",", OnLogic(() => ends.ToArray())), new[] { "cancelled", "completed,cancelled" });
        }

        [Fact]
        public void FirmwareIsUpdatedToTheIncludedVersion()
        {
            Panel(31381, "Firmware");
            var configuration = Online(31381);
            // The firmware controller gets its own Data over the same NetworkController.
            var firmware = new FirmwareUpdateController(player) { DataController = new Data(network) };
            var statuses = new List<FirmwareUpdateStatus.UpdateStatus>();
            firmware.UpdatingPanelChanged += (s, e) => statuses.Add(e.UpdateStatus.Status);
            // Waits up to 120 seconds, instead of Next's default 30, for the whole update to
            // finish.
            Next<EventArgs>(h => firmware.UpdatedPanels += (s, e) => h(s, e), () => firmware.UpdatePanels(new List<NetworkConfiguration> { configuration }), 120);
            Assert.Equal(FirmwareUpdateStatus.UpdateStatus.Updated, statuses.Last());
            logic.Invoke(network.CheckStatusOfPanels);
            // After a status check the panel must report FirmwareVersionIncluded and no longer
            // need an update.
            Until(() => Stored(31381).Firmware == NetworkConfiguration.FirmwareVersionIncluded && !Stored(31381).IsUpdateRequired);
        }

        [Fact]
        public void ANewerVersionAtTheUpdateAddressIsReportedAndAnEqualOneIsNot()
        {
            // GetEntryAssembly can be null under a test runner; the controller's assembly version
            // is used then.
            var program = (Assembly.GetEntryAssembly() ?? typeof(NetworkController).Assembly).GetName().Version;
            var online = program.ToString();
            // Counts answered requests; the listener task increments it with Interlocked.
            var served = 0;
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:31391/");
            server.Start();
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    var context = server.GetContext();
                    // /version.txt answers with the current value of online, and any other path
                    // gets an empty body.
                    var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/version.txt" ? online : string.Empty);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                    Interlocked.Increment(ref served);
                }
            });
            var raised = new List<NewVersionAvailableEventArgs>();
            network.NewVersionAvailable += (s, e) => raised.Add(e);
            try
            {
                logic.Invoke(network.CheckNewVersionAvailable);
                // With the same version online, the check completes one request and raises
                // nothing, which Single below confirms.
                Until(() => served == 1);
                online = new Version(program.Major + 1, 0, 0).ToString();
                logic.Invoke(network.CheckNewVersionAvailable);
                Until(() => OnLogic(() => raised.Count) > 0);
                var newer = OnLogic(() => raised.Single());
                Assert.Equal((program, new Version(program.Major + 1, 0, 0, 0)), (newer.ProgramVersion, newer.OnlineVersion));
            }
            finally
            {
                // Closing in finally stops the listener even when an assertion fails.
                server.Close();
            }
        }

        /// <summary>
        /// Starts the panels, brings each online through an own configuration assigned to a wall
        /// panel "Upload"/"Upload 2"..., and writes show.lcp/.lsc/.lcf into each player folder.
        /// </summary>
        private Data Upload((int Port, string Name)[] targets)
        {
            // A new folder for each call under the temp path, kept in projectDirectory so that
            // Dispose can delete it.
            projectDirectory = Path.Combine(Path.GetTempPath(), "SELVEVIK.NetworkTests", Guid.NewGuid().ToString());
            var data = new Data(network) { ProjectDirectory = projectDirectory };
            data.RenderSettings.LcfFileName = "show";
            foreach (var (port, name) in targets)
            {
                Panel(port, name);
                // Online adds a configuration and logs it in; its id links this wall panel to that
                // panel process.
                var wallPanel = new WallPanel { PlayerName = name, NetworkConfigurationId = Online(port).Id };
                data.WallData.WallPanels.Add(wallPanel);
                var folder = Directory.CreateDirectory(Path.Combine(data.ProjectDirectory, wallPanel.PlayerName)).FullName;
                File.WriteAllText(Path.Combine(folder, "show.lcp"), "<project/>");
                File.WriteAllText(Path.Combine(folder, "show.lsc"), "<surface>" + name + "</surface>");
                // 16 << 20 = 16,777,216 zero bytes: the large file whose upload the progress and
                // cancel checks watch.
                File.WriteAllBytes(Path.Combine(folder, "show.lcf"), new byte[16 << 20]);
            }

            // DataController is assigned on the logic dispatcher only after every folder and file
            // exists.
            logic.Invoke(() => network.DataController = data);
            return data;
        }

        private Process Panel(int port, string name, string role = "Master", string password = null)
        {
            // For port 31332 this appends 02-00-00-00-7A-64 (31332 >> 8 = 122 = 0x7A, 31332 & 255
            // = 100 = 0x64), then 2.3.41 and the password; without a password nothing is appended.
            var changed = password == null ? string.Empty : $" 02-00-00-00-{port >> 8:X2}-{port & 255:X2} 2.3.41 {password}";
            // Starts the process under mono with the port, the quoted name and the role as
            // arguments, and adds it to panels so that Dispose stops it.
            var process = Process.Start(new ProcessStartInfo("mono", $"\"{PanelExe}\" {port} \"{name}\" {role}{changed}") { UseShellExecute = false });
            panels.Add(process);
            // Polls a TCP connect until the process accepts on its port, so later calls do not
            // race its start-up.
            Until(() =>
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
            return process;
        }

        /// <summary>
        /// Adds a configuration for the panel at the port and waits until it is logged in and online.
        /// </summary>
        private NetworkConfiguration Online(int port)
        {
            logic.Invoke(() => network.AddNetworkConfiguration("Panel", "127.0.0.1", (ushort)port));
            Until(() => Stored(port) is var c && c.IsOnline && c.IsAuthenticated);
            return Stored(port);
        }

        private NetworkConfiguration Stored(int port)
        {
            // Reads on the logic dispatcher and returns a Clone of the entry; First throws if no
            // entry has that port.
            return OnLogic(() => (NetworkConfiguration)network.NetworkData.NetworkConfigurations.First(c => c.Port == port).Clone());
        }

        private T OnLogic<T>(Func<T> function)
        {
            var result = default(T);
            // Invoke waits for the function, so result is set by the time the method returns.
            logic.Invoke(() => result = function());
            return result;
        }

        private static void Until(Func<bool> condition, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is evaluated at least once, and the assert fails only after it has
            // stayed false past the deadline, 30 seconds by default.
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Runs the action on the logic dispatcher and returns the next event args the subscription
        /// receives.
        /// </summary>
        private T Next<T>(Action<EventHandler<T>> subscribe, Action action, int seconds = 30)
        {
            var raised = new TaskCompletionSource<T>();
            // TrySetResult keeps the first args and ignores later raisings; the handler stays
            // subscribed after Next returns.
            subscribe((s, e) => raised.TrySetResult(e));
            // Subscribing comes before queueing, so an event raised early in the action is still
            // caught.
            logic.BeginInvoke(action);
            // Fails with the type name after the timeout instead of hanging.
            Assert.True(raised.Task.Wait(TimeSpan.FromSeconds(seconds)), "timed out waiting for " + typeof(T).Name);
            return raised.Task.Result;
        }

        /// <summary>
        /// Stands in for DataController with the project data that
        /// uploading, importing the online surface and the firmware update read.
        /// </summary>
        internal class Data : IDataControllerData
        {
            private readonly NetworkController network;

            public Data(NetworkController network)
            {
                this.network = network;
            }

            /// <summary>
            /// Holds the raw bytes of the file that the last ImportSurface call was handed.
            /// </summary>
            public byte[] ImportedSurface { get; private set; }
            public WallData WallData { get; } = new WallData();
            public RenderSettings RenderSettings { get; } = new RenderSettings();
            public string ProjectDirectory { get; set; }
            /// <summary>
            /// Forwards to the controller's live NetworkData.
            /// </summary>
            public NetworkData NetworkData => network.NetworkData;
            public MediaData MediaData => null;
            public WallOffsetData WallOffsetData => null;
            /// <summary>
            /// Needs ProjectDirectory to be set, since Path.Combine throws on null.
            /// </summary>
            public string ProjectFileLocation => Path.Combine(ProjectDirectory, "show.lcp");
            public bool IsProjectSaved => true;
            public void ImportSurface(string surfaceFile) => ImportedSurface = File.ReadAllBytes(surfaceFile);
            public void PrepareProjectForUploading(bool project, bool surface, bool schedule) { }
            public void SelectPlaylist(int id) { }
            public void UpdateOrAddWallOffset(WallOffset wallOffset) { }
            public void RemoveUnusedWallOffsets() { }
            public void PreviewNewSelection() { }
            public void UpdateMediaInformation() { }
            public void LinkWallPanelOnNetworkConfiguration(int networkConfigurationId, string wallPanelId) { }
            public void LinkNetworkConfigurationOnWallPanel(string wallPanelId, int networkConfigurationId) { }
            public void IdentifyPlayer(int networkConfigurationId) { }
            /// <summary>
            /// Counts CheckProjectChanged calls; DataTests reads it after one wall edit.
            /// </summary>
            public int ProjectChangedChecks;
            public void CheckProjectChanged() => ProjectChangedChecks++;
            public void ExecuteSaveWorkflow(SaveWorkflowPackage package) { }
        }
    }

    /// <summary>
    /// Fills the dispatchers the way the program's start does and runs the one Mapper.Initialize.
    /// </summary>
    internal static class Start
    {
        private static readonly object Sync = new object();
        private static bool started;

        public static void Once()
        {
            // The lock and the flag make the five dispatchers and the single Mapper.Initialize run
            // once, even when test classes are constructed in parallel.
            lock (Sync)
            {
                if (started) return;
                // One ThreadDispatcher per id, stored where the controllers look them up.
                foreach (var id in new[] { DispatcherId.Logic, DispatcherId.Ui, DispatcherId.Slicer, DispatcherId.Player, DispatcherId.PackAndGo })
                {
                    SystemServices.Dispatchers[id] = new ThreadDispatcher(id);
                }

                Mapper.Initialize(ModelMapper.AutoMap);
                // Mono's Freezable.Freeze is not implemented; the stand-in PresentationCore's thumbnails need no freezing.
                new Harmony("SELVEVIK.Tests").Patch(typeof(System.Windows.Freezable).GetMethod(nameof(System.Windows.Freezable.Freeze), Type.EmptyTypes), new HarmonyMethod(typeof(Start), nameof(Skip)));
                started = true;
            }
        }

        /// <summary>
        /// As a Harmony prefix, returning false skips the original Freeze.
        /// </summary>
        private static bool Skip() => false;
    }
}
