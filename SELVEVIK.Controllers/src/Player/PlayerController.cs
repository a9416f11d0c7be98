/*
 * Runs panel operations for network configurations (login, discovery on an adapter and status
 * checks) and reports results only through events, never through return values. Each public
 * operation raises a start event and then success or failure events. The public methods are async
 * void or fire-and-forget, so callers must subscribe to learn outcomes. One WebServiceFactory,
 * built in the constructor, supplies web clients for logins and is passed to every StatusService.
 * Results become event data through the static AutoMapper Mapper, so its maps must be configured
 * before these methods run.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using AutoMapper;
using SELVEVIK.Models;
using SELVEVIK.Services.Discovery;
using SELVEVIK.Services.Web;
using SELVEVIK.Services.Status;

namespace SELVEVIK.Controllers.Player
{
    public class PlayerController : IPlayerController, IDisposable
    {
        private readonly WebServiceFactory webServiceFactory;

        public event EventHandler<AuthenticationEventArgs> Authenticating;
        public event EventHandler<AuthenticatedEventArgs> Authenticated;
        public event EventHandler<AuthenticationEventArgs> Unauthenticated;
        public event EventHandler<AuthenticationFailedEventArgs> AuthenticatingFailed;

        public event EventHandler DiscoveringPanels;
        public event EventHandler DiscoveredPanels;
        public event EventHandler<DiscoveredPanelEventArgs> DiscoveredPanel;

        public event EventHandler<StatusCheckEventArgs> StatusChecking;
        public event EventHandler<StatusCheckedEventArgs> StatusChecked;
        public event EventHandler<StatusCheckEventArgs> StatusCheckingFailed;

        public PlayerController()
        {
            webServiceFactory = new WebServiceFactory();
        }

        /// <summary>
        /// Logs in with AuthService's default credential. The lambda reads the credential and calls
        /// Login only when invoked, which happens inside the shared try block.
        /// </summary>
        public async void Authenticate(NetworkConfiguration configuration)
        {
            var web = webServiceFactory.Create(configuration.Address, configuration.Port, configuration.Mac);

            await Authenticate(configuration, () =>
                web.Login(AuthService.Instance.DefaultCredential.UserName, AuthService.Instance.DefaultCredential.Password)
            );
        }

        /// <summary>
        /// Uses caller-supplied credentials. Because the method is async void, it returns at the
        /// first await.
        /// </summary>
        public async void Authenticate(NetworkConfiguration configuration, string username, string password)
        {
            var web = webServiceFactory.Create(configuration.Address, configuration.Port, configuration.Mac);

            await Authenticate(configuration, () => web.Login(username, password));
        }

        /// <summary>
        /// Raises Authenticating, awaits the action for the panel's MAC, then raises Authenticated
        /// with that MAC. The specific catches must stay above catch (Exception): unauthorized maps
        /// to Unauthenticated, unsupported to "Unsupported panel", and anything else to
        /// "Authentication failed". The events are raised inside the try, so an exception thrown by
        /// a handler is also reported as a failure.
        /// </summary>
        private async Task Authenticate(NetworkConfiguration configuration, Func<Task<PhysicalAddress>> action)
        {
            try
            {
                RaiseAuthenticatingEvent(new AuthenticationEventArgs
                {
                    NetworkConfiguration = configuration
                });

                PhysicalAddress mac = await action();

                AuthenticatedEventArgs e = new AuthenticatedEventArgs
                {
                    NetworkConfiguration = configuration,
                    Mac = mac
                };

                RaiseAuthenticatedEvent(e);
            }
            catch (WebService.HttpUnauthorizedException)
            {
                RaiseUnauthenticatedEvent(new AuthenticationEventArgs
                {
                    NetworkConfiguration = configuration
                });
            }
            catch (WebService.HttpUnsupportedException)
            {
                RaiseAuthenticatingFailedEvent(new AuthenticationFailedEventArgs
                {
                    NetworkConfiguration = configuration,
                    Reason = "Unsupported panel"
                });
            }
            catch (Exception)
            {
                RaiseAuthenticatingFailedEvent(new AuthenticationFailedEventArgs
                {
                    NetworkConfiguration = configuration,
                    Reason = "Authentication failed"
                });
            }
        }

        /// <summary>
        /// Builds a new DiscoveryService for the adapter on each call and returns without waiting
        /// for discovery to finish.
        /// </summary>
        public void DiscoverPanels(AvailableNetworkAdapter adapter)
        {
            var discovery = new DiscoveryService(adapter.Id);

            // Subscribing before Discover starts ensures that early panels are forwarded.
            discovery.DiscoveredPanel += OnDiscoveredPanel;

            RaiseDiscoveringPanelsEvent();

            // ContinueWith runs whether discovery completed, faulted or was cancelled, so
            // DiscoveredPanels is always raised.
            discovery.Discover().ContinueWith(t =>
            {
                RaiseDiscoveredPanelsEvent();
            });
        }

        private void OnDiscoveredPanel(object sender, DiscoveryService.DiscoveredPanelEventArgs args)
        {
            RaiseDiscoveredPanelEvent(Mapper.Map<DiscoveredPanelEventArgs>(args.Panel));
        }

        /// <summary>
        /// An unauthorized response raises Unauthenticated followed by StatusCheckingFailed. Any
        /// other exception raises only StatusCheckingFailed.
        /// </summary>
        public async void CheckStatusOfPanel(NetworkConfiguration configuration)
        {
            try
            {
                RaiseStatusCheckingEvent(Mapper.Map<StatusCheckEventArgs>(configuration));

                var statusService = new StatusService(configuration.Address, configuration.Port, configuration.Mac, webServiceFactory);

                var panel = await statusService.Check();

                // ConnectionId and Id come from the configuration, not the panel, so listeners can
                // match the result to what was checked.
                var e = new StatusCheckedEventArgs
                {
                    ConnectionId = configuration.ConnectionId,
                    Id = configuration.Id
                };

                // This overload copies the panel's fields into the existing e instead of creating
                // a new object.
                Mapper.Map<Panel, StatusCheckedEventArgs>(panel, e);

                RaiseStatusCheckedEvent(e);
            }
            catch (WebService.HttpUnauthorizedException)
            {
                RaiseUnauthenticatedEvent(new AuthenticationEventArgs
                {
                    NetworkConfiguration = configuration
                });
                RaiseStatusCheckingFailedEvent(Mapper.Map<StatusCheckEventArgs>(configuration));
            }
            catch (Exception)
            {
                RaiseStatusCheckingFailedEvent(Mapper.Map<StatusCheckEventArgs>(configuration));
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The ?. operator skips raising when no handler is attached, and every Raise helper below
        /// follows the same pattern.
        /// </summary>
        private void RaiseDiscoveringPanelsEvent()
        {
            DiscoveringPanels?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseDiscoveredPanelsEvent()
        {
            DiscoveredPanels?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseDiscoveredPanelEvent(DiscoveredPanelEventArgs e)
        {
            DiscoveredPanel?.Invoke(this, e);
        }

        private void RaiseStatusCheckingEvent(StatusCheckEventArgs e)
        {
            StatusChecking?.Invoke(this, e);
        }

        private void RaiseStatusCheckedEvent(StatusCheckedEventArgs e)
        {
            StatusChecked?.Invoke(this, e);
        }

        private void RaiseStatusCheckingFailedEvent(StatusCheckEventArgs e)
        {
            StatusCheckingFailed?.Invoke(this, e);
        }

        private void RaiseAuthenticatingEvent(AuthenticationEventArgs e)
        {
            Authenticating?.Invoke(this, e);
        }

        private void RaiseAuthenticatedEvent(AuthenticatedEventArgs e)
        {
            Authenticated?.Invoke(this, e);
        }

        private void RaiseUnauthenticatedEvent(AuthenticationEventArgs e)
        {
            Unauthenticated?.Invoke(this, e);
        }

        private void RaiseAuthenticatingFailedEvent(AuthenticationFailedEventArgs e)
        {
            AuthenticatingFailed?.Invoke(this, e);
        }
    }
}
