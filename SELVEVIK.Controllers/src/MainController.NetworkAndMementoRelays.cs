/*
 * Re-raises events from networkController and from dataController's undo/redo history as
 * MainController's own events, so that subscribers never attach to those controllers directly.
 * Each relay lambda replaces the sender with this MainController, passes the original event args
 * instance on unchanged, and queues the call on uiDispatcher through BeginInvoke, so subscribers
 * run on the dispatcher's thread rather than the raising thread. The Subscribe methods only attach
 * handlers. They must run after networkController, dataController and uiDispatcher are assigned,
 * and each should run once, because every += adds another lambda and a second call would deliver
 * every event twice.
 */
using System;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Player;

namespace SELVEVIK.Controllers
{
    public partial class MainController
    {
        #region NetworkController

        /// <summary>
        /// Wires every network-side event to its same-named public event below. The lambdas capture
        /// this, so networkController keeps MainController reachable for as long as it holds these
        /// handlers; nothing here detaches them.
        /// </summary>
        private void SubscribeToNetworkController()
        {
            // The delegate is copied into handler when networkController raises the event, not
            // when the dispatcher runs it. A subscriber added between those moments misses this
            // occurrence, while one removed in between still receives it. With no subscribers at
            // raise time, nothing is queued. BeginInvoke returns at once, so the raising thread
            // never waits, and an exception from a subscriber surfaces on the dispatcher thread
            // instead of reaching networkController.
            networkController.SendingControlCommandToPlayer += (s, e) => { var handler = SendingControlCommandToPlayer; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.SentControlCommandToPlayer += (s, e) => { var handler = SentControlCommandToPlayer; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.SendingControlCommandToPlayerFailed += (s, e) => { var handler = SendingControlCommandToPlayerFailed; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.SendingConfigurationToPlayer += (s, e) => { var handler = SendingConfigurationToPlayer; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.SentConfigurationToPlayer += (s, e) => { var handler = SentConfigurationToPlayer; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.SendingConfigurationToPlayerFailed += (s, e) => { var handler = SendingConfigurationToPlayerFailed; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.NetworkConfigurationAdded += (s, e) => { var handler = NetworkConfigurationAdded; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.NetworkConfigurationRemoved += (s, e) => { var handler = NetworkConfigurationRemoved; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.NetworkConfigurationUpdated += (s, e) => { var handler = NetworkConfigurationUpdated; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.DiscoveringPanels += (s, e) => { var handler = DiscoveringPanels; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.DiscoveredPanels += (s, e) => { var handler = DiscoveredPanels; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            // Retrieved is attached before Retrieving here, but attachment order has no effect on
            // delivery order. That depends on when networkController raises each event and on the
            // order the dispatcher runs its queued calls.
            networkController.RetrievedNetworkAdapters += (s, e) => { var handler = RetrievedNetworkAdapters; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.RetrievingNetworkAdapters += (s, e) => { var handler = RetrievingNetworkAdapters; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.NetworkAddressChanged += (s, e) => { var handler = NetworkAddressChanged; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.AssignedNetworkConfigurationsRetrieved += (s, e) => { var handler = AssignedNetworkConfigurationsRetrieved; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            
            networkController.UploadingContent += (s, e) => { var handler = UploadingContent; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.UploadedContent += (s, e) => { var handler = UploadedContent; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            // Unlike the other relays, this one reads CancelledUploadingContent inside the queued
            // action. An action is therefore queued even when nobody is subscribed, and the
            // subscriber list is taken on the dispatcher thread when the action runs.
            networkController.CancelledUploadingContent += (s, e) => { uiDispatcher.BeginInvoke(new Action(() => CancelledUploadingContent?.Invoke(this, e))); };
            networkController.ProgressUploadingContent += (s, e) =>
            {
                // Each progress report queues its own dispatcher call, and nothing merges them.
                // For example, 200 reports raised before the UI thread is free become 200 queued
                // calls, each receiving its own args instance.
                var handler = ProgressUploadingContent;
                if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e)));
            };
            networkController.FailedUploadingContent += (s, e) => { var handler = FailedUploadingContent; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.NewVersionAvailable += (s, e) => { var handler = NewVersionAvailable; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.MultipleAssignedMasterPanels += (s, e) => { var handler = MultipleAssignedMasterPanels; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.MultipleAssignedPanelsWithRemote += (s, e) => { var handler = MultipleAssignedPanelsWithRemote; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.ImportedOnlineSurface += (s, e) => { var handler = ImportedOnlineSurface; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.FailedImportingOnlineSurface += (s, e) => { var handler = FailedImportingOnlineSurface; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.MultipleMastersImportingOnlineSurface += (s, e) => { var handler = MultipleMastersImportingOnlineSurface; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            networkController.Authenticating += (s, e) => { var handler = Authenticating; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.Authenticated += (s, e) => { var handler = Authenticated; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.Unauthenticated += (s, e) => { var handler = Unauthenticated; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            networkController.AuthenticatingFailed += (s, e) => { var handler = AuthenticatingFailed; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
        }

        /// <summary>
        /// Within this file these events are raised only by the relay lambdas, so the sender is
        /// always this MainController and handlers run on uiDispatcher's thread. An args object is
        /// the same instance networkController passed, so anything it shares with networkController
        /// is shared with the UI handler too.
        /// </summary>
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
        /// <summary>
        /// These non-generic events receive whatever EventArgs object networkController supplied,
        /// unchanged.
        /// </summary>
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
        /// <summary>
        /// Declared as EventHandler&lt;EventArgs&gt;, so the relay accepts any args that
        /// networkController's ImportedOnlineSurface passes, as long as it converts to EventArgs.
        /// </summary>
        public event EventHandler<EventArgs> ImportedOnlineSurface;
        public event EventHandler<MultipleMastersImportingOnlineSurfaceEventArgs> MultipleMastersImportingOnlineSurface;
        public event EventHandler<AuthenticationEventArgs> Authenticating;
        public event EventHandler<AuthenticatedEventArgs> Authenticated;
        public event EventHandler<AuthenticationEventArgs> Unauthenticated;
        public event EventHandler<AuthenticationFailedEventArgs> AuthenticatingFailed;
        #endregion

        #region SurfaceMemento
        /// <summary>
        /// Relays the surface configurator's undo and redo Begin/End notifications from
        /// dataController, each dispatched separately. A Begin and its End raised on the same
        /// thread are queued in that order. Other dispatcher work may still run between them, so a
        /// handler should not assume the whole undo or redo step is finished when it receives
        /// Begin.
        /// </summary>
        private void SubscribeToSurfaceMemento()
        {
            // Same snapshot-then-dispatch pattern as the network relays: a null handler at raise
            // time means nothing is queued.
            dataController.RedoSurfaceConfiguratorBegin += (s, e) => { var handler = RedoSurfaceConfiguratorBegin; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            dataController.RedoSurfaceConfiguratorEnd += (s, e) => { var handler = RedoSurfaceConfiguratorEnd; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            dataController.UndoSurfaceConfiguratorBegin += (s, e) => { var handler = UndoSurfaceConfiguratorBegin; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            dataController.UndoSurfaceConfiguratorEnd += (s, e) => { var handler = UndoSurfaceConfiguratorEnd; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

        }
        #endregion

        #region PlaylistEditorMemento

        /// <summary>
        /// Same relay for the playlist editor's undo/redo history. It must also run only once after
        /// dataController and uiDispatcher exist, or each notification reaches subscribers more
        /// than once.
        /// </summary>
        private void SubscribeToPlaylistEditorMemento()
        {
            dataController.RedoPlaylistEditorBegin += (s, e) => { var handler = RedoPlaylistEditorBegin; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            dataController.RedoPlaylistEditorEnd += (s, e) => { var handler = RedoPlaylistEditorEnd; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };

            // Undo and redo are relayed independently of each other. A handler that toggles UI
            // state on Begin should restore it on End, because each End arrives as its own
            // separately queued call.
            dataController.UndoPlaylistEditorBegin += (s, e) => { var handler = UndoPlaylistEditorBegin; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
            dataController.UndoPlaylistEditorEnd += (s, e) => { var handler = UndoPlaylistEditorEnd; if (handler != null) uiDispatcher.BeginInvoke(new Action(() => handler(this, e))); };
        }
        #endregion
    }
}
