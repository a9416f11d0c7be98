/*
 * Works with display panels on the network. It discovers them through a chosen
 * AvailableNetworkAdapter, checks one panel's status from its NetworkConfiguration, and
 * authenticates against a panel with or without explicit credentials. Each operation has a
 * starting event and success and failure events, and discovery also raises DiscoveredPanel with
 * its own arguments.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Player
{
    public interface IPlayerController : IDisposable
    {
        event EventHandler DiscoveringPanels;
        event EventHandler DiscoveredPanels;
        event EventHandler<DiscoveredPanelEventArgs> DiscoveredPanel;
        event EventHandler<StatusCheckEventArgs> StatusChecking;
        event EventHandler<StatusCheckedEventArgs> StatusChecked;
        event EventHandler<StatusCheckEventArgs> StatusCheckingFailed;
        event EventHandler<AuthenticationEventArgs> Authenticating;
        event EventHandler<AuthenticatedEventArgs> Authenticated;
        /// <summary>
        /// Unauthenticated uses the same AuthenticationEventArgs type as Authenticating, not the
        /// AuthenticatedEventArgs type of Authenticated.
        /// </summary>
        event EventHandler<AuthenticationEventArgs> Unauthenticated;
        event EventHandler<AuthenticationFailedEventArgs> AuthenticatingFailed;

        void Authenticate(NetworkConfiguration configuration);
        void Authenticate(NetworkConfiguration configuration, string username, string password);
        void DiscoverPanels(AvailableNetworkAdapter adapter);
        void CheckStatusOfPanel(NetworkConfiguration configuration);
    }
}
