/*
 * Wraps an IPlayerController so that commands are passed to the player dispatcher and the wrapped
 * controller's events reach subscribers through the logic dispatcher. The constructor looks up
 * both dispatchers in SystemServices.Dispatchers and then attaches one forwarding lambda to each
 * of the wrapped controller's ten events. Each forwarder raises the matching event of this class
 * through the logic dispatcher, with this object as the sender. Each of the four command methods
 * hands its call to the player dispatcher instead of calling the wrapped controller directly. Both
 * dispatchers must be registered before an instance is created.
 */
namespace SELVEVIK.Controllers.Player
{
    using System;
    using System.Windows;

    using SELVEVIK.Common;
    using SELVEVIK.Common.Dispatch;
    using SELVEVIK.Models;

    public class PlayerThreadSeparator : ControllerBase, IPlayerController
    {
        /// <summary>
        /// Receives every command call, so the wrapped controller's methods are run through this
        /// dispatcher rather than called directly by the caller.
        /// </summary>
        private readonly IDispatcher playerDispatcher;
        /// <summary>
        /// Receives every forwarded event, so subscribers are called through this dispatcher rather
        /// than directly from the point where the wrapped controller raised the event.
        /// </summary>
        private readonly IDispatcher logicDispatcher;

        private readonly IPlayerController playerController; // Note that this is never disposed by this type!

        /// <summary>
        /// Throws a plain Exception if either dispatcher lookup fails, and the lookup's own
        /// exception is not kept as an inner exception. The player dispatcher is checked first, so
        /// when both are missing only the player message is reported.
        /// </summary>
        public PlayerThreadSeparator(IPlayerController playerController)
        {
            this.playerController = playerController;

            // test if necessary components have been created and registered
            // register playerDispatcher
            try
            {
                this.playerDispatcher = SystemServices.Dispatchers[DispatcherId.Player];
            }
            catch
            {
                throw new Exception("The player dispatcher has not been registered.");
            }

            // register logicDispatcher
            try
            {
                this.logicDispatcher = SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                throw new Exception("The logic dispatcher has not been registered.");
            }

            // Subscribe to player controller
            this.SubscribeToPlayerController();
        }

        #region PlayerElement controller event forwards
        /// <summary>
        /// Runs only at the end of the constructor, after both dispatchers are assigned, so if
        /// either lookup throws, no handler is attached to the wrapped controller.
        /// </summary>
        private void SubscribeToPlayerController()
        {
            // Each forwarder copies the event's delegate into a local before the null check, so
            // the delegate that was tested is the one invoked later. When there are no
            // subscribers, nothing is dispatched, and subscribers added after the copy miss that
            // raise. The sender is replaced by this object, and the args instance e is passed on
            // unchanged.
            this.playerController.DiscoveringPanels += (s, e) =>
            {
                var handler = this.DiscoveringPanels;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.DiscoveredPanel += (s, e) =>
            {
                var handler = this.DiscoveredPanel;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.DiscoveredPanels += (s, e) =>
            {
                var handler = this.DiscoveredPanels;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.StatusChecking += (s, e) =>
            {
                var handler = this.StatusChecking;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.StatusChecked += (s, e) =>
            {
                var handler = this.StatusChecked;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.StatusCheckingFailed += (s, e) =>
            {
                var handler = this.StatusCheckingFailed;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.Authenticating += (s, e) =>
            {
                var handler = this.Authenticating;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.Authenticated += (s, e) =>
            {
                var handler = this.Authenticated;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.Unauthenticated += (s, e) =>
            {
                var handler = this.Unauthenticated;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            this.playerController.AuthenticatingFailed += (s, e) =>
            {
                var handler = this.AuthenticatingFailed;
                if (handler != null)
                {
                    this.logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
        }

        #region DiscoveringPanelsEvent
        /// <summary>
        /// DiscoveringPanels and DiscoveredPanels are plain EventHandler events, so subscribers get
        /// whatever args the wrapped controller raised, typed only as EventArgs.
        /// </summary>
        public event EventHandler DiscoveringPanels;
        #endregion

        #region DiscoveredPanelsEvent
        public event EventHandler DiscoveredPanels;
        #endregion
        
        #region DiscoveredPanelEvent
        public event EventHandler<DiscoveredPanelEventArgs> DiscoveredPanel;
        #endregion
        #region StatusCheckingEvent
        public event EventHandler<StatusCheckEventArgs> StatusChecking;
        #endregion
        #region StatusCheckedEvent
        public event EventHandler<StatusCheckedEventArgs> StatusChecked;
        #endregion
        #region StatusCheckingFailedEvent
        public event EventHandler<StatusCheckEventArgs> StatusCheckingFailed;
        #endregion
        #region AuthenticatingEvent
        public event EventHandler<AuthenticationEventArgs> Authenticating;
        #endregion
        #region AuthenticatedEvent
        public event EventHandler<AuthenticatedEventArgs> Authenticated;
        #endregion
        #region UnauthenticatedEvent
        public event EventHandler<AuthenticationEventArgs> Unauthenticated;
        #endregion
        #region AuthenticatingFailedEvent
        public event EventHandler<AuthenticationFailedEventArgs> AuthenticatingFailed;
        #endregion

        #region PlayerElementController methods
        /// <summary>
        /// The method is void and only queues the call through BeginInvoke, so the outcome reaches
        /// callers solely through the events forwarded above.
        /// </summary>
        public void Authenticate(NetworkConfiguration configuration)
        {
            this.playerDispatcher.BeginInvoke(() =>
                this.playerController.Authenticate(configuration));
        }

        /// <summary>
        /// The lambda captures the username and password and passes them to the wrapped
        /// controller's three-argument overload when the dispatcher runs it.
        /// </summary>
        public void Authenticate(NetworkConfiguration configuration, string username, string password)
        {
            this.playerDispatcher.BeginInvoke(() =>
                this.playerController.Authenticate(configuration, username, password));
        }

        /// <summary>
        /// Discovery results from the wrapped controller come back through the DiscoveringPanels,
        /// DiscoveredPanel and DiscoveredPanels forwarders rather than through this call.
        /// </summary>
        public void DiscoverPanels(AvailableNetworkAdapter adapter)
        {
            this.playerDispatcher.BeginInvoke(() =>
                this.playerController.DiscoverPanels(adapter));
        }

        /// <summary>
        /// Status results come back through the StatusChecking, StatusChecked and
        /// StatusCheckingFailed forwarders.
        /// </summary>
        public void CheckStatusOfPanel(NetworkConfiguration configuration)
        {
            this.playerDispatcher.BeginInvoke(() =>
                this.playerController.CheckStatusOfPanel(configuration));
        }
        #endregion
        #endregion

        #region Dispose
        /// <summary>
        /// Passes this object to Utilities.UnsubscribeAllEventHandlers and does not call the base
        /// Dispose.
        /// </summary>
        public override void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
        }
        #endregion
    }
}
