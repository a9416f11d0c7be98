/*
 * Keeps the list of panel network configurations and drives every panel operation: adding, editing
 * and removing configurations, discovery, login and status checks, settings changes, content
 * uploads, importing a surface from a master panel, and checking for program updates. Requests go
 * out through the player controller or through a commander, configurator, uploader or downloader
 * made for that one request. Results come back as events. Before the stored configuration is
 * changed, each result is matched to it by Id and by ConnectionId. The upload fields follow one
 * batch of uploaders through their callbacks until the last one ends.
 */
using AutoMapper;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Network.Http.Command;
using SELVEVIK.Controllers.Network.Http.Configure;
using SELVEVIK.Controllers.Network.Http.Download;
using SELVEVIK.Controllers.Network.Http.Upload;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;
using SELVEVIK.Services.Web.Contracts;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;

namespace SELVEVIK.Controllers.Network
{
    /// <summary>
    /// Owns the network configurations in NetworkData and talks to the panels through the player
    /// controller and the Http commanders, configurators, uploaders and downloaders. Every call and
    /// every event it handles arrives on the logic dispatcher, so it needs no locking. Event args
    /// carry Clone() results rather than the live configurations.
    /// </summary>
    public class NetworkController : ControllerBase, INetworkController, INetworkControllerData
    {
        /// <summary>
        /// Milliseconds, the unit System.Timers.Timer takes, so status checks start every 5
        /// seconds.
        /// </summary>
        private const double StatusCheckInterval = 5000;
        /// <summary>
        /// Used both as the last part of the download address and as the file name in the temporary
        /// folder.
        /// </summary>
        private const string InstallerFileName = "SELVEVIK.Setup.exe";

        /// <summary>
        /// Brings timer ticks, network change notices and async continuations back onto the logic
        /// thread.
        /// </summary>
        private readonly IDispatcher logicDispatcher;
        private readonly IPlayerController playerController;
        /// <summary>
        /// Each factory builds a new object for every request, and handlers are attached to that
        /// object alone.
        /// </summary>
        private readonly ICommanderFactory commanderFactory = new CommanderFactory();
        private readonly IConfiguratorFactory configuratorFactory = new ConfiguratorFactory();
        private readonly IUploaderFactory uploaderFactory = new UploaderFactory();
        private readonly IDownloaderFactory downloaderFactory = new DownloaderFactory();

        /// <summary>
        /// The uploads still running, with each one's configuration and progress (0 to 1).
        /// </summary>
        private readonly Dictionary<IUploader, NetworkConfiguration> uploads = new Dictionary<IUploader, NetworkConfiguration>();
        /// <summary>
        /// Has the same keys as uploads when a batch starts. An entry stays after its uploader
        /// finishes, keeping its last value in the average until the whole batch ends.
        /// </summary>
        private readonly Dictionary<IUploader, double> uploadProgress = new Dictionary<IUploader, double>();
        /// <summary>
        /// The first exception of the current batch. It is reset at the start of each upload.
        /// </summary>
        private Exception uploadFailure;
        /// <summary>
        /// Set by CancelContentUpload. At the end of a batch it outranks a failure.
        /// </summary>
        private bool uploadCancelRequested;
        /// <summary>
        /// Null until periodic checking starts. After that, a further start request does nothing.
        /// </summary>
        private System.Timers.Timer statusTimer;

        public IDataControllerData DataController { get; set; }
        /// <summary>
        /// Created once and never replaced. Imports change its list rather than the instance.
        /// </summary>
        public NetworkData NetworkData { get; private set; }

        public NetworkController(IPlayerController playerController)
        {
            NetworkData = new NetworkData();
            try
            {
                // The dictionary indexer throws for an id that was never registered; that error is
                // replaced by one with a clearer message.
                logicDispatcher = SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                throw new Exception("The logic dispatcher has not been registered.");
            }

            this.playerController = playerController;
            // These subscriptions match the list that Dispose removes one by one.
            playerController.DiscoveringPanels += OnDiscoveringPanels;
            playerController.DiscoveredPanels += OnDiscoveredPanels;
            playerController.DiscoveredPanel += OnDiscoveredPanel;
            playerController.StatusChecked += OnStatusChecked;
            playerController.StatusCheckingFailed += OnStatusCheckingFailed;
            playerController.Authenticating += OnAuthenticating;
            playerController.Authenticated += OnAuthenticated;
            playerController.Unauthenticated += OnUnauthenticated;
            playerController.AuthenticatingFailed += OnAuthenticatingFailed;
            // A static event keeps this controller reachable until Dispose unsubscribes it.
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
        }

        #region "events"
        public event EventHandler<ControlCommandEventArgs> SendingControlCommandToPlayer;
        public event EventHandler<ControlCommandEventArgs> SentControlCommandToPlayer;
        public event EventHandler<ControlCommandFailedEventArgs> SendingControlCommandToPlayerFailed;
        public event EventHandler<SetConfigurationEventArgs> SendingConfigurationToPlayer;
        public event EventHandler<SetConfigurationEventArgs> SentConfigurationToPlayer;
        public event EventHandler<SetConfigurationFailedEventArgs> SendingConfigurationToPlayerFailed;
        public event EventHandler<NetworkConfigurationAddedEventArgs> NetworkConfigurationAdded;
        public event EventHandler<NetworkConfigurationRemovedEventArgs> NetworkConfigurationRemoved;
        public event EventHandler<NetworkConfigurationUpdatedEventArgs> NetworkConfigurationUpdated;
        public event EventHandler<AssignedNetworkConfigurationsRetrievedEventArgs> AssignedNetworkConfigurationsRetrieved;
        public event EventHandler DiscoveringPanels;
        public event EventHandler DiscoveredPanels;
        public event EventHandler RetrievingNetworkAdapters;
        public event EventHandler<RetrievedNetworkAdaptersEventArgs> RetrievedNetworkAdapters;
        public event EventHandler NetworkAddressChanged;
        public event EventHandler<UploadingContentEventArgs> UploadingContent;
        public event EventHandler UploadedContent;
        public event EventHandler CancelledUploadingContent;
        public event EventHandler<ProgressUploadingContentEventArgs> ProgressUploadingContent;
        public event EventHandler<FailedUploadingContentEventArgs> FailedUploadingContent;
        public event EventHandler<NewVersionAvailableEventArgs> NewVersionAvailable;
        public event EventHandler<MultipleAssignedMasterPanelsEventArgs> MultipleAssignedMasterPanels;
        public event EventHandler<MultipleAssignedPanelsWithRemoteEventArgs> MultipleAssignedPanelsWithRemote;
        public event EventHandler<FailedImportingOnlineSurfaceEventArgs> FailedImportingOnlineSurface;
        public event EventHandler<EventArgs> ImportedOnlineSurface;
        public event EventHandler<MultipleMastersImportingOnlineSurfaceEventArgs> MultipleMastersImportingOnlineSurface;
        public event EventHandler<AuthenticationEventArgs> Authenticating;
        public event EventHandler<AuthenticatedEventArgs> Authenticated;
        public event EventHandler<AuthenticationEventArgs> Unauthenticated;
        public event EventHandler<AuthenticationFailedEventArgs> AuthenticatingFailed;
        #endregion

        #region "configurations"
        /// <summary>
        /// Replaces every configuration without recording an undo step, since undo and redo call
        /// it. The live NetworkData instance is kept, because the surface memento root holds it.
        /// </summary>
        public void ImportNetworkData(NetworkData data)
        {
            // Listeners are told about each old configuration before the list is emptied, so they
            // can drop their views of it.
            foreach (var configuration in NetworkData.NetworkConfigurations)
            {
                NetworkConfigurationRemoved?.Invoke(this, new NetworkConfigurationRemovedEventArgs(Copy(configuration)));
            }

            NetworkData.NetworkConfigurations.Clear();
            // Null data, or data with a null list, leaves the list empty.
            foreach (var configuration in data?.NetworkConfigurations ?? new List<NetworkConfiguration>())
            {
                // A copy is stored, so the caller's data never becomes the live list.
                var imported = Copy(configuration);
                // A flag copied as true would make CheckStatusOfPanels below skip this
                // configuration.
                imported.IsCheckingStatus = false;
                NetworkData.NetworkConfigurations.Add(imported);
                // The event gets a second copy, so listeners cannot change the stored
                // configuration.
                NetworkConfigurationAdded?.Invoke(this, new NetworkConfigurationAddedEventArgs(Copy(imported)));
            }

            RaiseMultipleAssignedEvents();
            // Imported configurations have not been checked yet, so every one of them gets a
            // status check now.
            CheckStatusOfPanels();
        }

        /// <summary>
        /// Unknown ids, such as the unassigned id -1, are ignored. A null wall panel id unlinks.
        /// </summary>
        public void LinkWallPanelOnNetworkConfiguration(int networkConfigurationId, string wallPanelId)
        {
            var configuration = Find(networkConfigurationId);
            if (configuration == null) return;

            configuration.WallPanelId = wallPanelId;
            // The assigned flag follows the wall panel id, so unlinking also marks the
            // configuration as unassigned.
            configuration.IsAssigned = wallPanelId != null;
            RaiseUpdated(configuration);
            // Linking changes the assigned set, so the master and remote counts are raised again.
            RaiseMultipleAssignedEvents();
        }

        /// <summary>
        /// The address of a new project's player: the appSetting DefaultPlayerAddress, else 192.168.0.200.
        /// </summary>
        public static string DefaultPlayerAddress
        {
            get { return ConfigurationManager.AppSettings["DefaultPlayerAddress"] ?? "192.168.0.200"; }
        }

        /// <summary>
        /// Counts up the last octet from DefaultPlayerAddress.
        /// </summary>
        public string GetUniqueNetworkConfigurationAddress()
        {
            var address = DefaultPlayerAddress;
            // With the default address, the prefix is "192.168.0." and first is 200.
            var prefix = address.Substring(0, address.LastIndexOf('.') + 1);
            var first = int.Parse(address.Substring(prefix.Length));
            // The octets are tried starting at first and wrap within 1 to 254, so each is tried
            // once. For example, with first 200, i = 0 gives 200, i = 54 gives 254 and i = 55
            // gives 1. When every octet is taken, the result is null.
            return Enumerable.Range(0, 254).Select(i => prefix + ((first - 1 + i) % 254 + 1))
                .FirstOrDefault(a => NetworkData.NetworkConfigurations.All(c => c.Address != a));
        }

        /// <summary>
        /// Address and port together must be unique, so several panels may share one address.
        /// </summary>
        public NetworkConfigurationValidationResult ValidateNetworkConfiguration(string address, ushort port, int networkConfigurationId = -1)
        {
            IPAddress ip;
            // IPAddress.TryParse also accepts short forms such as 10.1, so the address must split
            // into four parts as well. The checks run in order address, port, uniqueness, and the
            // first that fails gives the message. The configuration being edited is left out of
            // the uniqueness check, and the default -1 matches none.
            var message = !IPAddress.TryParse(address ?? string.Empty, out ip) || ip.AddressFamily != AddressFamily.InterNetwork || address.Split('.').Length != 4
                ? "Enter a valid IPv4 address."
                : port == 0
                    ? "Enter a port from 1 to 65535."
                    : NetworkData.NetworkConfigurations.Any(c => c.Id != networkConfigurationId && c.Address == address && c.Port == port)
                        ? "This address and port are already used by another player."
                        : null;
            return new NetworkConfigurationValidationResult { Valid = message == null, Message = message };
        }

        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void AddNetworkConfiguration(string name, string address, ushort port)
        {
            // The new ConnectionId marks results from this configuration's connection, so stale
            // results can be told apart in Match.
            var configuration = new NetworkConfiguration
            {
                Id = NextId(),
                Name = name,
                Address = address,
                Port = port,
                ConnectionId = Guid.NewGuid().ToString()
            };
            NetworkData.NetworkConfigurations.Add(configuration);
            NetworkConfigurationAdded?.Invoke(this, new NetworkConfigurationAddedEventArgs(Copy(configuration)));
            // The new configuration has no MAC, so its first check starts with a login.
            CheckStatusOfPanel(configuration);
        }

        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void RemoveNetworkConfiguration(NetworkConfiguration networkConfiguration)
        {
            // The stored configuration is found by Id. The object passed in is never removed, and
            // a null argument or an unknown Id does nothing.
            var configuration = Find(networkConfiguration?.Id);
            if (configuration == null) return;

            NetworkData.NetworkConfigurations.Remove(configuration);
            if (configuration.IsAssigned)
            {
                // Clears the link on the wall panel side too, so no wall panel points at a
                // configuration that no longer exists.
                DataController.LinkNetworkConfigurationOnWallPanel(configuration.WallPanelId, WallPanel.UnassignedNetworkConfigurationId);
            }

            NetworkConfigurationRemoved?.Invoke(this, new NetworkConfigurationRemovedEventArgs(Copy(configuration)));
            RaiseMultipleAssignedEvents();
        }

        /// <summary>
        /// Copies name, address and port. A new address or port belongs to another panel, so its
        /// MAC and login are dropped and it gets a new connection id; late results of the old
        /// connection are then ignored.
        /// </summary>
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void UpdateNetworkConfiguration(NetworkConfiguration networkConfiguration)
        {
            var configuration = Find(networkConfiguration?.Id);
            if (configuration == null) return;

            // The name is copied even when address and port stay the same.
            configuration.Name = networkConfiguration.Name;
            if (configuration.Address != networkConfiguration.Address || configuration.Port != networkConfiguration.Port)
            {
                configuration.Address = networkConfiguration.Address;
                configuration.Port = networkConfiguration.Port;
                configuration.Mac = null;
                configuration.IsAuthenticated = false;
                configuration.IsOnline = false;
                configuration.IsCheckingStatus = false;
                // A new ConnectionId makes Match reject any result still on its way for the old
                // address or port.
                configuration.ConnectionId = Guid.NewGuid().ToString();
            }

            RaiseUpdated(configuration);
            // After an address or port change, the MAC is null, so this check logs in first.
            CheckStatusOfPanel(configuration);
        }

        public void RetrieveAssignedNetworkConfigurations()
        {
            // Only assigned configurations are sent, each as a copy.
            AssignedNetworkConfigurationsRetrieved?.Invoke(this, new AssignedNetworkConfigurationsRetrievedEventArgs
            {
                NetworkConfigurations = NetworkData.NetworkConfigurations.Where(c => c.IsAssigned).Select(Copy).ToList()
            });
        }
        #endregion

        #region "settings"
        public void SetName(int networkConfigurationId, string name)
        {
            Configure(networkConfigurationId, c => c.ChangeName(name), e =>
            {
                var error = e as WebService.HttpRequestException<ConfigGeneralNamePatchContract.ErrorResponseContract>;
                // Only an error with the typed error body gives the name-specific args. Any other
                // exception makes the callback return null, and Configure then falls back to the
                // base args.
                return error == null ? null : new SetNameFailedEventArgs { Name = error.Error?.Error?.Name };
            });
        }

        public void SetPlayerToMaster(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeRole(Role.Master.ToString()));
        }

        public void SetPlayerToSlave(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeRole(Role.Slave.ToString()));
        }

        public void SetPlayerToStandalone(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeRole(Role.Standalone.ToString()));
        }

        public void SetModePlayer(int networkConfigurationId)
        {
            SetMode(networkConfigurationId, Mode.Player);
        }

        public void SetModeStreaming(int networkConfigurationId)
        {
            SetMode(networkConfigurationId, Mode.Streaming);
        }

        public void SetDhcpOn(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeDhcp(true));
        }

        public void SetDhcpOff(int networkConfigurationId, string address, string subnet, string gateway)
        {
            Configure(networkConfigurationId, c => c.ChangeNetwork(address, subnet, gateway), e =>
            {
                var error = (e as WebService.HttpRequestException<ConfigNetworkStaticPatchContract.ErrorResponseContract>)?.Error?.Error;
                // The static-network error body reports address, gateway and netmask separately,
                // so the view can mark each field.
                return error == null ? null : new SetNetworkFailedEventArgs { Address = error.Static?.Address, Gateway = error.Static?.Gateway, Netmask = error.Static?.Netmask };
            });
        }

        public void SetRotation0(int networkConfigurationId)
        {
            // The argument is the rotation in degrees; the four methods differ only in the angle.
            Configure(networkConfigurationId, c => c.ChangeRotation(0));
        }

        public void SetRotation90(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeRotation(90));
        }

        public void SetRotation180(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeRotation(180));
        }

        public void SetRotation270(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.ChangeRotation(270));
        }

        public void SynchronizeTime(int networkConfigurationId)
        {
            Configure(networkConfigurationId, c => c.SynchronizeTime());
        }

        private void SetMode(int networkConfigurationId, Mode mode)
        {
            Configure(networkConfigurationId, c => c.ChangeMode(mode.ToString()), e =>
            {
                var error = e as WebService.HttpRequestException<ControlModePutContract.ErrorResponseContract>;
                return error == null ? null : new SetModeFailedEventArgs { Mode = error.Error?.Error?.Mode };
            });
        }

        /// <summary>
        /// Sending, then Sent and a fresh status check, or Failed. A failure with a typed error
        /// body becomes the matching subclass; any other is the base args.
        /// </summary>
        private void Configure(int networkConfigurationId, Action<IConfigurator> change, Func<Exception, SetConfigurationFailedEventArgs> failed = null)
        {
            // An unknown id returns before any event, so nothing is raised for it.
            var configuration = Find(networkConfigurationId);
            if (configuration == null) return;

            SendingConfigurationToPlayer?.Invoke(this, new SetConfigurationEventArgs { NetworkConfiguration = Copy(configuration) });
            var configurator = configuratorFactory.Create(configuration);
            // The handlers capture the stored configuration, so the copies made when a result
            // arrives show its state at that moment.
            configurator.Completed += (s, e) =>
            {
                SentConfigurationToPlayer?.Invoke(this, new SetConfigurationEventArgs { NetworkConfiguration = Copy(configuration) });
                // The status check that follows maps the panel's answer into the stored
                // configuration in OnStatusChecked.
                CheckStatusOfPanel(configuration);
            };
            configurator.Failed += (s, e) =>
            {
                // The mapper returns null for an exception without the typed error body. The
                // configuration and exception are then set on whichever args came back.
                var args = failed?.Invoke(e.Exception) ?? new SetConfigurationFailedEventArgs();
                args.NetworkConfiguration = Copy(configuration);
                args.Exception = e.Exception;
                SendingConfigurationToPlayerFailed?.Invoke(this, args);
            };
            // Called last, so both handlers are attached before the request can complete.
            change(configurator);
        }
        #endregion

        #region "identify"
        /// <summary>
        /// Sent follows a failure too, because the wall panel view enables its button again only
        /// on Sent.
        /// </summary>
        public void IdentifyPlayer(int networkConfigurationId)
        {
            var configuration = Find(networkConfigurationId);
            if (configuration == null) return;

            SendingControlCommandToPlayer?.Invoke(this, new ControlCommandEventArgs { NetworkConfiguration = Copy(configuration) });
            var commander = commanderFactory.Create(configuration);
            commander.Completed += (s, e) =>
            {
                SentControlCommandToPlayer?.Invoke(this, new ControlCommandEventArgs { NetworkConfiguration = Copy(configuration) });
                // Only a successful identify triggers a status check; a failure only raises its
                // two events.
                CheckStatusOfPanel(configuration);
            };
            commander.Failed += (s, e) =>
            {
                SendingControlCommandToPlayerFailed?.Invoke(this, new ControlCommandFailedEventArgs { NetworkConfiguration = Copy(configuration), Exception = e.Exception });
                SentControlCommandToPlayer?.Invoke(this, new ControlCommandEventArgs { NetworkConfiguration = Copy(configuration) });
            };
            commander.Identify();
        }

        /// <summary>
        /// The panel has one identify command, which switches its identify state.
        /// </summary>
        public void ToggleIdentifyPlayer(int networkConfigurationId)
        {
            IdentifyPlayer(networkConfigurationId);
        }

        public void OpenControlPagesAssignedPanels()
        {
            foreach (var configuration in NetworkData.NetworkConfigurations.Where(c => c.IsAssigned))
            {
                // One page is opened for each assigned configuration, from its address and port.
                // On .NET Framework, Process.Start with a URL hands it to the default browser.
                Process.Start(string.Format("http://{0}:{1}/", configuration.Address, configuration.Port));
            }
        }
        #endregion

        #region "discovery and adapters"
        public void DiscoverPanels(AvailableNetworkAdapter adapter)
        {
            // The results arrive later through the player controller's discovery events that the
            // constructor subscribed to.
            playerController.DiscoverPanels(adapter);
        }

        /// <summary>
        /// Adapters that are up with an IPv4 unicast address; loopback is included (Linux reports
        /// its state as unknown).
        /// </summary>
        public void RetrieveAvailableNetworkAdapters()
        {
            RetrievingNetworkAdapters?.Invoke(this, EventArgs.Empty);
            var adapters = new List<AvailableNetworkAdapter>();
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback))
            {
                // Only the first IPv4 address of an adapter is used, and adapters with only IPv6
                // addresses are skipped.
                var unicast = networkInterface.GetIPProperties().UnicastAddresses.FirstOrDefault(u => u.Address.AddressFamily == AddressFamily.InterNetwork);
                if (unicast == null) continue;
                adapters.Add(new AvailableNetworkAdapter
                {
                    Id = networkInterface.Id,
                    Name = networkInterface.Name,
                    Description = networkInterface.Description,
                    Address = unicast.Address.ToString(),
                    Mask = unicast.IPv4Mask?.ToString()
                });
            }

            RetrievedNetworkAdapters?.Invoke(this, new RetrievedNetworkAdaptersEventArgs { NetworkAdapters = adapters });
        }

        private void OnDiscoveringPanels(object sender, EventArgs e)
        {
            DiscoveringPanels?.Invoke(this, e);
        }

        private void OnDiscoveredPanels(object sender, EventArgs e)
        {
            DiscoveredPanels?.Invoke(this, e);
        }

        /// <summary>
        /// Updates the configuration with the same MAC, else one at the same address whose MAC is
        /// still unknown, else adds one (port 80); then logs in and checks it.
        /// </summary>
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        private void OnDiscoveredPanel(object sender, DiscoveredPanelEventArgs e)
        {
            var configuration = NetworkData.NetworkConfigurations.FirstOrDefault(c => e.Mac != null && e.Mac.Equals(c.Mac))
                ?? NetworkData.NetworkConfigurations.FirstOrDefault(c => c.Mac == null && c.Address == e.Address);
            if (configuration == null)
            {
                // The mapper fills the new configuration from the discovery result; Id and
                // ConnectionId are set here because they are not taken from it.
                configuration = Mapper.Map<NetworkConfiguration>(e);
                configuration.Id = NextId();
                configuration.ConnectionId = Guid.NewGuid().ToString();
                NetworkData.NetworkConfigurations.Add(configuration);
                NetworkConfigurationAdded?.Invoke(this, new NetworkConfigurationAddedEventArgs(Copy(configuration)));
            }
            else
            {
                // This must be compared before the mapping below overwrites the address. A panel
                // found at a new address gets a new connection, and results for the old address
                // are ignored.
                if (configuration.Address != e.Address)
                {
                    configuration.ConnectionId = Guid.NewGuid().ToString();
                    configuration.IsCheckingStatus = false;
                }

                Mapper.Map(e, configuration);
                RaiseUpdated(configuration);
            }

            CheckStatusOfPanel(configuration);
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            // The network change notice is raised outside the logic dispatcher, so it is passed on
            // through BeginInvoke.
            logicDispatcher.BeginInvoke(() => NetworkAddressChanged?.Invoke(this, EventArgs.Empty));
        }
        #endregion

        #region "login and status"
        public void Authenticate(NetworkConfiguration configuration, string username, string password)
        {
            var stored = Find(configuration?.Id);
            // A configuration that is in the list is sent as a copy of the stored one. Any other
            // is sent as given, and because its results find no Match in the handlers below, they
            // raise nothing.
            playerController.Authenticate(stored == null ? configuration : Copy(stored), username, password);
        }

        /// <summary>
        /// Runs CheckStatusOfPanels on the logic dispatcher every few seconds.
        /// </summary>
        public void CheckPeriodicallyNetworkConfigurations()
        {
            if (statusTimer != null) return;

            statusTimer = new System.Timers.Timer(StatusCheckInterval);
            // Elapsed runs on a thread pool thread, and it repeats because AutoReset is true by
            // default. BeginInvoke moves each check onto the logic thread.
            statusTimer.Elapsed += (s, e) => logicDispatcher.BeginInvoke(CheckStatusOfPanels);
            statusTimer.Start();
        }

        public void CheckStatusOfPanels()
        {
            // Configurations whose check is still running are skipped, so a slow panel does not
            // collect a new request every 5 seconds.
            foreach (var configuration in NetworkData.NetworkConfigurations.Where(c => !c.IsCheckingStatus))
            {
                CheckStatusOfPanel(configuration);
            }
        }

        /// <summary>
        /// A status check needs the panel's MAC and token, so a panel not yet logged in is logged in
        /// first; the check follows on Authenticated.
        /// </summary>
        private void CheckStatusOfPanel(NetworkConfiguration configuration)
        {
            // Set before the request. It is cleared by the status result or by a failed or refused
            // login. After a successful login it stays set until the status result comes in.
            configuration.IsCheckingStatus = true;
            RaiseUpdated(configuration);
            if (configuration.Mac == null || !configuration.IsAuthenticated)
            {
                // Copies are sent, so the player controller never holds the stored object. The
                // copy's Id and ConnectionId come back in the result events.
                playerController.Authenticate(Copy(configuration));
            }
            else
            {
                playerController.CheckStatusOfPanel(Copy(configuration));
            }
        }

        private void OnAuthenticating(object sender, AuthenticationEventArgs e)
        {
            // Results for a removed configuration, or for an older connection, are not forwarded.
            if (Match(e.NetworkConfiguration.Id, e.NetworkConfiguration.ConnectionId) != null)
            {
                Authenticating?.Invoke(this, e);
            }
        }

        private void OnAuthenticated(object sender, AuthenticatedEventArgs e)
        {
            var configuration = Match(e.NetworkConfiguration.Id, e.NetworkConfiguration.ConnectionId);
            if (configuration == null) return;

            // The MAC from the login is stored first, because the status check that follows needs
            // it.
            configuration.Mac = e.Mac;
            configuration.IsAuthenticated = true;
            RaiseUpdated(configuration);
            Authenticated?.Invoke(this, e);
            playerController.CheckStatusOfPanel(Copy(configuration));
        }

        private void OnUnauthenticated(object sender, AuthenticationEventArgs e)
        {
            var configuration = Match(e.NetworkConfiguration.Id, e.NetworkConfiguration.ConnectionId);
            if (configuration == null) return;

            // A panel that answers 401 is reached; only its password has been changed.
            configuration.IsOnline = true;
            configuration.IsAuthenticated = false;
            configuration.IsCheckingStatus = false;
            RaiseUpdated(configuration);
            Unauthenticated?.Invoke(this, e);
        }

        private void OnAuthenticatingFailed(object sender, AuthenticationFailedEventArgs e)
        {
            var configuration = Match(e.NetworkConfiguration.Id, e.NetworkConfiguration.ConnectionId);
            if (configuration == null) return;

            // Failed login is treated as unreachable, unlike a 401.
            configuration.IsAuthenticated = false;
            configuration.IsOnline = false;
            configuration.IsCheckingStatus = false;
            RaiseUpdated(configuration);
            AuthenticatingFailed?.Invoke(this, e);
        }

        /// <summary>
        /// Results are matched by Id and ConnectionId: the player controller also carries the
        /// firmware update's checks, and an edited address makes earlier results stale.
        /// </summary>
        private void OnStatusChecked(object sender, StatusCheckedEventArgs e)
        {
            var configuration = Match(e.Id, e.ConnectionId);
            if (configuration == null) return;

            // The mapper copies the reported status values, such as role and firmware, into the
            // stored configuration.
            Mapper.Map(e, configuration);
            configuration.IsOnline = true;
            configuration.IsCheckingStatus = false;
            // Unknown firmware never requires an update; known firmware does only when it is older
            // than FirmwareVersionIncluded.
            configuration.IsUpdateRequired = configuration.Firmware != null && configuration.Firmware < NetworkConfiguration.FirmwareVersionIncluded;
            RaiseUpdated(configuration);
            // The role or remote may have changed, so the assigned counts are raised again.
            RaiseMultipleAssignedEvents();
        }

        private void OnStatusCheckingFailed(object sender, StatusCheckEventArgs e)
        {
            var configuration = Match(e.Id, e.ConnectionId);
            if (configuration == null) return;

            configuration.IsOnline = false;
            configuration.IsCheckingStatus = false;
            RaiseUpdated(configuration);
        }
        #endregion

        #region "upload"
        /// <summary>
        /// Prepares the project and surface files, then uploads each assigned panel's files from
        /// its player folder. Ends in exactly one of UploadedContent, CancelledUploadingContent or
        /// FailedUploadingContent.
        /// </summary>
        public void UploadContentToPanels(UploadOptions options)
        {
            // Only wall panels whose assigned id is still in the list get an uploader; a panel
            // pointing at a removed id is skipped.
            var targets = DataController.WallData.WallPanels
                .Select(p => new { Panel = p, Configuration = p.IsNetworkConfigurationAssigned ? Find(p.NetworkConfigurationId) : null })
                .Where(t => t.Configuration != null).ToList();
            // Listeners get both the wall panel count and the uploader count, which can differ.
            UploadingContent?.Invoke(this, new UploadingContentEventArgs { WallPanelsCount = DataController.WallData.WallPanels.Count, UploadersCount = targets.Count });

            uploadFailure = null;
            uploadCancelRequested = false;
            try
            {
                // If preparing fails, the upload ends with Failed before any uploader is created.
                DataController.PrepareProjectForUploading(options.HasFlag(UploadOptions.Project), options.HasFlag(UploadOptions.Surface), options.HasFlag(UploadOptions.Schedule));
            }
            catch (Exception ex)
            {
                FailedUploadingContent?.Invoke(this, new FailedUploadingContentEventArgs { Exception = ex });
                return;
            }

            var lcfName = DataController.RenderSettings.LcfFileName;
            // For example, with no LcfFileName and a project file named Show, the project and
            // surface files become Show.lcp and Show.lsc.
            var name = string.IsNullOrEmpty(lcfName) ? Path.GetFileNameWithoutExtension(DataController.ProjectFileLocation) : lcfName;
            foreach (var target in targets)
            {
                // Each panel's files are read from a folder named after its player, inside the
                // project directory.
                var folder = Path.Combine(DataController.ProjectDirectory, target.Panel.PlayerName);
                var files = new List<string>();
                if (options.HasFlag(UploadOptions.Project)) files.Add(Path.Combine(folder, name + ".lcp"));
                if (options.HasFlag(UploadOptions.Surface)) files.Add(Path.Combine(folder, name + ".lsc"));
                // The output file is named from LcfFileName alone, not from the fallback name.
                if (options.HasFlag(UploadOptions.Output)) files.Add(Path.Combine(folder, lcfName + ".lcf"));

                var uploader = uploaderFactory.Create(target.Configuration);
                // Registered before the handlers are attached and the upload starts, so
                // FinishUpload and progress updates find the entry.
                uploads.Add(uploader, target.Configuration);
                uploadProgress.Add(uploader, 0);
                uploader.UploadProgressUpdate += OnUploadProgressUpdate;
                uploader.UploadCompleted += (s, e) => FinishUpload(uploader, null);
                // A cancelled upload ends like a completed one; whether the batch counts as
                // cancelled depends on uploadCancelRequested.
                uploader.UploadCancelled += (s, e) => FinishUpload(uploader, null);
                uploader.UploadFailed += (s, e) => FinishUpload(uploader, e.Exception);
                uploader.UploadContent(files.ToArray());
            }

            // With no targets, no uploader would ever call FinishUpload, so success is raised
            // here.
            if (!targets.Any())
            {
                UploadedContent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises CancelledUploadingContent exactly once per call: at once when nothing is being
        /// uploaded, else when the last upload has stopped.
        /// </summary>
        public void CancelContentUpload()
        {
            // A second call while uploads are still stopping is answered at once. The first call's
            // event still follows when the last upload ends.
            if (!uploads.Any() || uploadCancelRequested)
            {
                CancelledUploadingContent?.Invoke(this, EventArgs.Empty);
                return;
            }

            uploadCancelRequested = true;
            // The keys are copied first, because a cancel that ends its upload at once removes
            // that uploader in FinishUpload while the loop is still running.
            foreach (var uploader in uploads.Keys.ToList())
            {
                uploader.CancelUpload();
            }
        }

        private void OnUploadProgressUpdate(object sender, Http.ProgressEventArgs e)
        {
            var uploader = (IUploader)sender;
            // Progress from an uploader that has already finished is ignored.
            if (!uploads.ContainsKey(uploader)) return;

            uploadProgress[uploader] = e.PercentageCompleted;
            ProgressUploadingContent?.Invoke(this, new ProgressUploadingContentEventArgs
            {
                NetworkConfiguration = Copy(uploads[uploader]),
                Progress = e.PercentageCompleted,
                TotalProgress = uploadProgress.Values.Average()
            });
        }

        /// <summary>
        /// The first failure cancels the other uploads. Only an uploader's first final event
        /// counts.
        /// </summary>
        private void FinishUpload(IUploader uploader, Exception exception)
        {
            // Remove fails for a second final event from the same uploader, so each uploader
            // counts once.
            if (!uploads.Remove(uploader)) return;

            if (exception != null && uploadFailure == null)
            {
                uploadFailure = exception;
                // The other uploaders then report cancelled and come back through here with a null
                // exception.
                foreach (var other in uploads.Keys.ToList())
                {
                    other.CancelUpload();
                }
            }

            // The result is decided only when the last uploader of the batch has finished.
            if (uploads.Any()) return;

            uploadProgress.Clear();
            // A cancel request outranks a failure, and a failure outranks success. For example, a
            // user cancel plus one failed upload ends in Cancelled.
            if (uploadCancelRequested)
            {
                CancelledUploadingContent?.Invoke(this, EventArgs.Empty);
            }
            else if (uploadFailure != null)
            {
                FailedUploadingContent?.Invoke(this, new FailedUploadingContentEventArgs { Exception = uploadFailure });
            }
            else
            {
                UploadedContent?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region "online surface"
        /// <summary>
        /// Imports from the one master panel that is online and logged in; with several the user
        /// picks one.
        /// </summary>
        public void ImportOnlineSurface()
        {
            // Only masters that are online and logged in count, since the web service call needs
            // the address and MAC of a reachable panel.
            var masters = NetworkData.NetworkConfigurations.Where(c => c.IsOnline && c.IsAuthenticated && c.Role == Role.Master).ToList();
            if (masters.Count == 1)
            {
                ImportOnlineSurface(masters[0]);
            }
            else if (masters.Count > 1)
            {
                MultipleMastersImportingOnlineSurface?.Invoke(this, new MultipleMastersImportingOnlineSurfaceEventArgs { NetworkConfigurations = masters.Select(Copy).ToList() });
            }
            else
            {
                RaiseFailedImportingOnlineSurface(new Exception("No master panel is online."));
            }
        }

        /// <summary>
        /// Finds the surface file of the panel's newest album, downloads it to a temporary folder
        /// and imports it.
        /// </summary>
        public async void ImportOnlineSurface(NetworkConfiguration networkConfiguration)
        {
            // The stored configuration is used when its Id is known. A null argument fails inside
            // the try and is reported through the failure event.
            var configuration = Find(networkConfiguration?.Id) ?? networkConfiguration;
            try
            {
                // The code after the await may run off the logic thread, so both outcomes below
                // are passed back through BeginInvoke.
                var albums = await new WebServiceFactory().Create(configuration.Address, configuration.Port, configuration.Mac).GetContentAlbums();
                // Sorting ascending by date and taking the last entry picks the surface file of
                // the newest album; albums without a surface are left out.
                var surfaceFile = albums.Where(a => a.Surface != null).OrderBy(a => a.Surface.Date).Select(a => a.Surface.FileName).LastOrDefault();
                if (surfaceFile == null) throw new Exception("The master panel holds no surface.");
                logicDispatcher.BeginInvoke(() => DownloadSurface(configuration, surfaceFile));
            }
            catch (Exception ex)
            {
                logicDispatcher.BeginInvoke(() => RaiseFailedImportingOnlineSurface(ex));
            }
        }

        private void DownloadSurface(NetworkConfiguration configuration, string surfaceFile)
        {
            // A new folder is used for every import, so files from an earlier download are never
            // mixed in.
            var destination = Path.Combine(Path.GetTempPath(), "SELVEVIK.OnlineSurface", Guid.NewGuid().ToString());
            var downloader = downloaderFactory.Create(configuration);
            // Both handlers are attached before the download starts.
            downloader.DownloadCompleted += (s, e) =>
            {
                DataController.ImportSurface(Path.Combine(destination, surfaceFile));
                ImportedOnlineSurface?.Invoke(this, EventArgs.Empty);
            };
            downloader.DownloadFailed += (s, e) => RaiseFailedImportingOnlineSurface(e.Exception);
            downloader.DownloadContent(surfaceFile, destination);
        }

        private void RaiseFailedImportingOnlineSurface(Exception exception)
        {
            FailedImportingOnlineSurface?.Invoke(this, new FailedImportingOnlineSurfaceEventArgs { Message = exception.Message, Exception = exception });
        }
        #endregion

        #region "program version"
        /// <summary>
        /// Reads the newest version from version.txt at the UpdateAddress setting and raises
        /// NewVersionAvailable only when it is newer than this program.
        /// </summary>
        public async void CheckNewVersionAvailable()
        {
            try
            {
                // GetEntryAssembly can be null when the program is not started as a managed
                // executable, so the executing assembly is used instead.
                var programVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
                string text;
                using (var client = new HttpClient())
                {
                    text = await client.GetStringAsync(UpdateUri("version.txt"));
                }

                var online = Version.Parse(text.Trim());
                online = new Version(online.Major, online.Minor, Math.Max(online.Build, 0), Math.Max(online.Revision, 0));
                if (online > programVersion)
                {
                    // The event is raised through the logic dispatcher, because the await above
                    // may have resumed on another thread.
                    logicDispatcher.BeginInvoke(() => NewVersionAvailable?.Invoke(this, new NewVersionAvailableEventArgs { ProgramVersion = programVersion, OnlineVersion = online }));
                }
            }
            catch (Exception ex)
            {
                // A failed check is only traced, and no event reaches the user.
                Trace.TraceWarning("Checking for a new version failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Downloads the installer from the UpdateAddress setting to %TEMP% and starts it.
        /// </summary>
        public async void InstallNewVersion()
        {
            try
            {
                var installer = Path.Combine(Path.GetTempPath(), InstallerFileName);
                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(UpdateUri(InstallerFileName), installer);
                }

                // The installer is started and left running; this method does not wait for it.
                Process.Start(installer);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Installing the new version failed: {0}", ex.Message);
            }
        }

        private static Uri UpdateUri(string file)
        {
            // The trailing slash keeps the last folder of UpdateAddress. Without it, a relative
            // Uri would replace that last segment. A missing setting throws here, and both callers
            // catch it.
            return new Uri(new Uri(ConfigurationManager.AppSettings["UpdateAddress"].TrimEnd('/') + "/"), file);
        }
        #endregion

        #region "helpers"
        private NetworkConfiguration Find(int? networkConfigurationId)
        {
            // A null id matches no configuration.
            return NetworkData.NetworkConfigurations.FirstOrDefault(c => c.Id == networkConfigurationId);
        }

        private NetworkConfiguration Match(int networkConfigurationId, string connectionId)
        {
            // Both must match. A result that carries the right Id but an older ConnectionId is
            // treated as stale.
            return NetworkData.NetworkConfigurations.FirstOrDefault(c => c.Id == networkConfigurationId && c.ConnectionId == connectionId);
        }

        private int NextId()
        {
            // One more than the highest Id, or 0 when the list is empty. For example, ids 0 and 3
            // give 4; ids below the highest are never reused.
            return NetworkData.NetworkConfigurations.Select(c => c.Id + 1).DefaultIfEmpty(0).Max();
        }

        private static NetworkConfiguration Copy(NetworkConfiguration configuration)
        {
            return (NetworkConfiguration)configuration.Clone();
        }

        /// <summary>
        /// Recomputes the status from the online and assigned flags, then raises Updated.
        /// </summary>
        private void RaiseUpdated(NetworkConfiguration configuration)
        {
            // Assigned gives Online or Offline, and unassigned gives UnassignedOnline or
            // UnassignedOffline.
            configuration.Status = configuration.IsAssigned
                ? (configuration.IsOnline ? NetworkConfigurationStatus.Online : NetworkConfigurationStatus.Offline)
                : (configuration.IsOnline ? NetworkConfigurationStatus.UnassignedOnline : NetworkConfigurationStatus.UnassignedOffline);
            // Listeners get a copy taken after the status was set.
            NetworkConfigurationUpdated?.Invoke(this, new NetworkConfigurationUpdatedEventArgs { NetworkConfiguration = Copy(configuration) });
        }

        /// <summary>
        /// Raised with every count, since the wall editor hides its warnings at one or less.
        /// </summary>
        private void RaiseMultipleAssignedEvents()
        {
            var assigned = NetworkData.NetworkConfigurations.Where(c => c.IsAssigned).ToList();
            // Only assigned configurations are counted, so unassigned masters or panels with a
            // remote raise no warning.
            MultipleAssignedMasterPanels?.Invoke(this, new MultipleAssignedMasterPanelsEventArgs { MasterPanels = assigned.Count(c => c.Role == Role.Master) });
            MultipleAssignedPanelsWithRemote?.Invoke(this, new MultipleAssignedPanelsWithRemoteEventArgs { PanelsWithRemote = assigned.Count(c => c.HasRemote) });
        }
        #endregion

        #region "IDisposable"
        public override void Dispose()
        {
            // Disposing the timer stops further status ticks.
            statusTimer?.Dispose();
            NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
            playerController.DiscoveringPanels -= OnDiscoveringPanels;
            playerController.DiscoveredPanels -= OnDiscoveredPanels;
            playerController.DiscoveredPanel -= OnDiscoveredPanel;
            playerController.StatusChecked -= OnStatusChecked;
            playerController.StatusCheckingFailed -= OnStatusCheckingFailed;
            playerController.Authenticating -= OnAuthenticating;
            playerController.Authenticated -= OnAuthenticated;
            playerController.Unauthenticated -= OnUnauthenticated;
            playerController.AuthenticatingFailed -= OnAuthenticatingFailed;
            // Runs after the outgoing unsubscriptions and clears this controller's own event
            // fields, so its listeners are released as well.
            Utilities.UnsubscribeAllEventHandlers(this);
        }
        #endregion
    }
}
