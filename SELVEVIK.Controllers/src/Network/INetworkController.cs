/*
 * Declares the network contract: it keeps a list of player network configurations, sends settings
 * and control commands to players, discovers panels on a chosen adapter, uploads content, checks
 * for new versions, imports a surface from online players and authenticates. Every operation
 * except GetUniqueNetworkConfigurationAddress and ValidateNetworkConfiguration returns void.
 * Results are reported through grouped events, for example SendingConfigurationToPlayer,
 * SentConfigurationToPlayer and SendingConfigurationToPlayerFailed, so listeners should subscribe
 * before calling. Most calls address players by an int network-configuration id.
 */
using System;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network
{
    /// <summary>
    /// Extends IDisposable, so the owner of an instance must dispose it.
    /// </summary>
    public interface INetworkController : IDisposable
    {
        event EventHandler<ControlCommandEventArgs> SendingControlCommandToPlayer;

        event EventHandler<ControlCommandEventArgs> SentControlCommandToPlayer;

        event EventHandler<ControlCommandFailedEventArgs> SendingControlCommandToPlayerFailed;

        event EventHandler<SetConfigurationEventArgs> SendingConfigurationToPlayer;
        event EventHandler<SetConfigurationEventArgs> SentConfigurationToPlayer;
        event EventHandler<SetConfigurationFailedEventArgs> SendingConfigurationToPlayerFailed;

        event EventHandler<NetworkConfigurationAddedEventArgs> NetworkConfigurationAdded;
        event EventHandler<NetworkConfigurationRemovedEventArgs> NetworkConfigurationRemoved;
        event EventHandler<NetworkConfigurationUpdatedEventArgs> NetworkConfigurationUpdated;
        event EventHandler<AssignedNetworkConfigurationsRetrievedEventArgs> AssignedNetworkConfigurationsRetrieved;

        event EventHandler DiscoveringPanels;
        event EventHandler DiscoveredPanels;

        event EventHandler RetrievingNetworkAdapters;
        event EventHandler<RetrievedNetworkAdaptersEventArgs> RetrievedNetworkAdapters;

        event EventHandler NetworkAddressChanged;

        event EventHandler<UploadingContentEventArgs> UploadingContent;
        event EventHandler UploadedContent;
        event EventHandler CancelledUploadingContent;
        event EventHandler<ProgressUploadingContentEventArgs> ProgressUploadingContent;
        event EventHandler<FailedUploadingContentEventArgs> FailedUploadingContent;

        event EventHandler<NewVersionAvailableEventArgs> NewVersionAvailable;

        event EventHandler<MultipleAssignedMasterPanelsEventArgs> MultipleAssignedMasterPanels;

        event EventHandler<MultipleAssignedPanelsWithRemoteEventArgs> MultipleAssignedPanelsWithRemote;

        event EventHandler<FailedImportingOnlineSurfaceEventArgs> FailedImportingOnlineSurface;
        event EventHandler<EventArgs> ImportedOnlineSurface;
        event EventHandler<MultipleMastersImportingOnlineSurfaceEventArgs> MultipleMastersImportingOnlineSurface;

        event EventHandler<AuthenticationEventArgs> Authenticating;
        event EventHandler<AuthenticatedEventArgs> Authenticated;
        event EventHandler<AuthenticationEventArgs> Unauthenticated;
        event EventHandler<AuthenticationFailedEventArgs> AuthenticatingFailed;

        string GetUniqueNetworkConfigurationAddress();

        /// <summary>
        /// The port is a ushort, so the type itself limits it to 0 through 65535.
        /// </summary>
        void AddNetworkConfiguration(string name, string address, ushort port);

        void RemoveNetworkConfiguration(NetworkConfiguration networkConfiguration);

        void UpdateNetworkConfiguration(NetworkConfiguration networkConfiguration);

        void RetrieveAssignedNetworkConfigurations();

        void SetName(int networkConfigurationId, string name);

        void SetPlayerToMaster(int networkConfigurationId);

        void SetPlayerToSlave(int networkConfigurationId);

        void SetPlayerToStandalone(int networkConfigurationId);

        void SetModePlayer(int networkConfigurationId);

        void SetModeStreaming(int networkConfigurationId);

        void SetDhcpOn(int networkConfigurationId);

        /// <summary>
        /// Switching DHCP off needs a static address, subnet and gateway, passed as strings.
        /// Switching it on needs only the id.
        /// </summary>
        void SetDhcpOff(int networkConfigurationId, string address, string subnet, string gateway);

        /// <summary>
        /// Rotation is exposed as four fixed methods rather than an int, unlike
        /// IConfigurator.ChangeRotation, so only 0, 90, 180 and 270 can be requested here.
        /// </summary>
        void SetRotation0(int networkConfigurationId);
        void SetRotation90(int networkConfigurationId);
        void SetRotation180(int networkConfigurationId);
        void SetRotation270(int networkConfigurationId);

        void SynchronizeTime(int networkConfigurationId);

        void IdentifyPlayer(int networkConfigurationId);
        /// <summary>
        /// ToggleIdentifyPlayer is also declared on INetworkControllerData, so one implementing
        /// member can serve both interfaces.
        /// </summary>
        void ToggleIdentifyPlayer(int networkConfigurationId);

        void OpenControlPagesAssignedPanels();

        void DiscoverPanels(AvailableNetworkAdapter adapter);

        void RetrieveAvailableNetworkAdapters();

        /// <summary>
        /// Options is a flags value, so several parts can be uploaded in one call; for example,
        /// Project | Surface gives 3.
        /// </summary>
        void UploadContentToPanels(UploadOptions options);

        void CancelContentUpload();

        /// <summary>
        /// Callers that omit the id pass -1. Because this is a C# default, the value is compiled
        /// into each call site, and changing it only takes effect once callers are recompiled.
        /// </summary>
        NetworkConfigurationValidationResult ValidateNetworkConfiguration(string address, ushort port, int networkConfigurationId = -1);

        void CheckPeriodicallyNetworkConfigurations();

        void CheckStatusOfPanels();

        void CheckNewVersionAvailable();

        void InstallNewVersion();

        /// <summary>
        /// The parameterless overload names no source configuration, while the other imports from
        /// the one given.
        /// </summary>
        void ImportOnlineSurface();
        void ImportOnlineSurface(NetworkConfiguration networkConfiguration);
        void Authenticate(NetworkConfiguration configuration, string username, string password);
    }
}
