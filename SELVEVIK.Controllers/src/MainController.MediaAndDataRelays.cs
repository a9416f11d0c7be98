/*
 * Re-raises the events of the inner media and data controllers as MainController's own events, so
 * a listener subscribes once to this object. Each of the two methods attaches one anonymous
 * handler per source event. When the source fires, that handler copies MainController's matching
 * event delegate, does nothing when no one listens, and otherwise passes the call to
 * uiDispatcher.BeginInvoke with MainController as sender and the original args unchanged. Both
 * methods need their controller field set before they run, while uiDispatcher is read only when an
 * event fires.
 */
using System;

using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.PackAndGo;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Controllers.Firmware;
using SELVEVIK.Models;
using SELVEVIK.Services;

namespace SELVEVIK.Controllers
{
    public partial class MainController : ControllerBase, IWallController, IMediaController, IMediaControllerMemento, IPreviewController, IRenderController, IDataController, INetworkController, IDisposable, ISurfaceMemento, IPlaylistEditorMemento, IFirmwareUpdateController
    {
        #region Event relay implementation of MediaController
        /// <summary>
        /// Attaches the media relays, after mediaController is assigned and only once per
        /// MainController. The handlers are lambdas with no stored reference, so they cannot be
        /// detached one by one, and a second call would relay every media event twice. Each lambda
        /// captures this, so mediaController keeps this MainController reachable for as long as it
        /// holds these subscriptions.
        /// </summary>
        private void SubscribeToMediaController()
        {
            // The incoming sender s is ignored. Subscribers receive MainController as sender and
            // never see the inner controller object.
            mediaController.InventoryItemAddedSuccesfully += (s, e) =>
            {
                // Copying the event field into a local means the null check and the later
                // invocation use the same delegate, so a subscriber removing itself on another
                // thread between the two steps cannot cause a null reference. The copy also fixes
                // the subscriber list when the source fires: anyone who subscribes after that
                // point but before the dispatcher runs the call is not invoked for this event.
                EventHandler<InventoryItemAddedEventArg> handler = this.InventoryItemAddedSuccesfully;
                // With no subscribers the event is dropped here and nothing is queued on the
                // dispatcher.
                if (handler != null)
                {
                    // The lambda captures both handler and e. If the dispatcher defers the call,
                    // the handler sees the args object as it is when the call runs, not as it was
                    // when the source raised it.
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // Non-generic EventHandler relays like this one pass e on as plain EventArgs. The same
            // copy, null check and dispatch steps apply to every relay below.
            mediaController.InventoryItemImportFailed += (s, e) =>
            {
                EventHandler handler = this.InventoryItemImportFailed;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.InventoryItemRemoved += (s, e) =>
            {
                EventHandler<InventoryItemRemovedEventArgs> handler = this.InventoryItemRemoved;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // This relays a separate source event with its own args type from InventoryItemRemoved
            // above. Subscribing to one of the two does not deliver the other.
            mediaController.InventoryItemRemovedIsInUse += (s, e) =>
            {
                EventHandler<InventoryItemRemovedIsInUseEventArgs> handler = this.InventoryItemRemovedIsInUse;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.InventoryItemChanged += (s, e) =>
            {
                EventHandler<InventoryItemChangedEventArgs> handler = this.InventoryItemChanged;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.InventoryItemChangeNotSuccesfullBecauseNoEqualContent += (s, e) =>
            {
                EventHandler handler = this.InventoryItemChangeNotSuccesfullBecauseNoEqualContent;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.StopPlayingInventoryItem += (s, e) =>
            {
                EventHandler handler = this.StopPlayingInventoryItem;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistCreated += (s, e) =>
            {
                EventHandler<PlaylistCreatedEventArgs> handler = this.PlaylistCreated;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistRemoved += (s, e) =>
            {
                EventHandler<PlaylistRemovedEventArgs> handler = this.PlaylistRemoved;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistChanged += (s, e) =>
            {
                EventHandler<PlaylistChangedEventArgs> handler = this.PlaylistChanged;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistSelectionChanged += (s, e) =>
            {
                EventHandler<PlaylistSelectionChangedEventArgs> handler = this.PlaylistSelectionChanged;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistItemRemoved += (s, e) =>
            {
                // PlaylistItemRemoved is read without the this qualifier. It is the same
                // MainController event field, so this relay behaves like the others.
                EventHandler<PlaylistItemRemovedEventArgs> handler = PlaylistItemRemoved;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistItemChanged += (s, e) =>
            {
                EventHandler<PlaylistItemChangedEventArgs> handler = this.PlaylistItemChanged;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.PlaylistItemAddedToPlaylist += (s, e) =>
            {
                EventHandler<PlaylistItemAddedToPlaylistEventArgs> handler = this.PlaylistItemAddedToPlaylist;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            mediaController.CumulativeDurationUpdate += (s, e) =>
            {
                EventHandler<CumulativeDurationUpdateEventArgs> handler = this.CumulativeDurationUpdate;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // Last media relay. A mediaController event with no block in this method never reaches
            // MainController's subscribers.
            mediaController.PlaylistItemFadingBlockChanging += (s, e) =>
            {
                EventHandler<PlaylistItemFadingBlockChangingEventArgs> handler = this.PlaylistItemFadingBlockChanging;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
        }

        #endregion

        #region Event relay implementation of DataController
        /// <summary>
        /// Attaches the data relays, with the same once-only rule as SubscribeToMediaController. A
        /// null dataController throws at the first += before any relay here is attached.
        /// </summary>
        private void SubscribeToDataController()
        {
            dataController.LoadingProjectFailed += (s, e) =>
            {
                EventHandler<LoadingProjectFailedEventArgs> handler = this.LoadingProjectFailed;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // Each source event is queued on its own. Any order between ProjectLoading and
            // ProjectLoaded on the UI side comes from the order in which the source raises them
            // and how uiDispatcher runs queued calls.
            dataController.ProjectLoaded += (s, e) =>
            {
                EventHandler handler = this.ProjectLoaded;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ProjectLoading += (s, e) =>
            {
                EventHandler handler = this.ProjectLoading;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ProjectCreating += (s, e) =>
            {
                EventHandler handler = this.ProjectCreating;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ProjectCreated += (s, e) =>
            {
                EventHandler handler = this.ProjectCreated;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ImportingSurfaceFailed += (s, e) =>
            {
                EventHandler<ImportingSurfaceFailedEventArgs> handler = this.ImportingSurfaceFailed;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.SurfaceImported += (s, e) =>
            {
                EventHandler handler = this.SurfaceImported;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.SurfaceImporting += (s, e) =>
            {
                EventHandler handler = this.SurfaceImporting;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // Each packing event with subscribers becomes one dispatcher call. Frequent
            // ProgressPacking reports therefore become just as many UI calls.
            dataController.StartingPacking += (s, e) =>
            {
                EventHandler handler = this.StartingPacking;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.FinishedPacking += (s, e) =>
            {
                EventHandler handler = this.FinishedPacking;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.CancelledPacking += (s, e) =>
            {
                EventHandler handler = this.CancelledPacking;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.FailedPacking += (s, e) =>
            {
                EventHandler<FailedPackingEventArgs> handler = this.FailedPacking;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ProgressPacking += (s, e) =>
            {
                EventHandler<ProgressPackingEventArgs> handler = this.ProgressPacking;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.RecentProjectsChanged += (s, e) =>
            {
                EventHandler<RecentProjectsChangedEventArgs> handler = this.RecentProjectsChanged;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // Here the handler runs through BeginInvoke rather than inline. The data controller's
            // raise can return before a UI handler has written anything into the shared
            // SaveWorkflowPackageEventArgs. Reading a reply from the args right after raising only
            // works if uiDispatcher runs the call before returning.
            dataController.AskForSaveWanted += (s, e) =>
            {
                EventHandler<SaveWorkflowPackageEventArgs> handler = this.AskForSaveWanted;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.AskForSaveLocation += (s, e) =>
            {
                EventHandler<SaveWorkflowPackageEventArgs> handler = this.AskForSaveLocation;
                if (handler != null)
                {
                    // uiDispatcher without this is the same field. It is still read when the event
                    // fires, not when subscribing.
                    uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ProjectSaving += (s, e) =>
            {
                EventHandler handler = this.ProjectSaving;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ProjectSaved += (s, e) =>
            {
                EventHandler handler = this.ProjectSaved;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.FailedSavingProject += (s, e) =>
            {
                EventHandler<FailedSavingProjectEventArgs> handler = this.FailedSavingProject;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // MainController does not act on CloseApplication or ClosingApplication itself. It
            // only forwards them to its own subscribers on the dispatcher, like every other event.
            dataController.CloseApplication += (s, e) =>
            {
                EventHandler handler = this.CloseApplication;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.ClosingApplication += (s, e) =>
            {
                EventHandler handler = this.ClosingApplication;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.LoadProjectAction += (s, e) =>
            {
                EventHandler handler = this.LoadProjectAction;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.PackAndGoAction += (s, e) =>
            {
                EventHandler handler = this.PackAndGoAction;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            dataController.UploadAction += (s, e) =>
            {
                EventHandler handler = this.UploadAction;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // ProjectChanged is read without the this qualifier. It is MainController's own event
            // field, so the relay matches the others.
            dataController.ProjectChanged += (s, e) =>
            {
                EventHandler<ProjectChangedEventArgs> handler = ProjectChanged;
                if (handler != null)
                {
                    this.uiDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
            // The compact form relies on var taking each event's own delegate type. These three
            // relays follow the same copy, null check and dispatch steps as the expanded ones
            // above.
            dataController.SurfaceExporting += (s, e) => { var handler = this.SurfaceExporting; if (handler != null) this.uiDispatcher.BeginInvoke(() => handler(this, e)); };
            dataController.SurfaceExported += (s, e) => { var handler = this.SurfaceExported; if (handler != null) this.uiDispatcher.BeginInvoke(() => handler(this, e)); };
            // Final data relay. A dataController event with no line in this method is never seen
            // by MainController's subscribers.
            dataController.FailedExportingSurface += (s, e) => { var handler = this.FailedExportingSurface; if (handler != null) this.uiDispatcher.BeginInvoke(() => handler(this, e)); };
        }
        #endregion
    }
}
