/*
 * Builds every sub controller, links each one back to a single shared data controller, and
 * re-raises their events as this class's own events on the UI dispatcher. The constructor's order
 * matters: each thread separator is built after the controller it wraps and before whichever
 * controller receives it. The data controller comes after everything its initializer reads, and
 * the back-references, subscriptions and Instance follow in that order. Each forwarding handler
 * keeps the sub controller's event args but replaces the sender with this object. The handler does
 * nothing when this class's matching event has no subscribers; otherwise it posts the call through
 * uiDispatcher.
 */
namespace SELVEVIK.Controllers
{
    using System;
    using Data;
    using Firmware;
    using Media;
    using Network;
    using PackAndGo;
    using Player;
    using Preview;
    using Render;
    using Slicer;
    using Wall;
    using Common;
    using Common.Dispatch;

    /// <summary>
    /// The main controller responsible for containing sub controllers and connects their events to an users interface
    /// </summary>
    public partial class MainController : ControllerBase, IWallController, IMediaController, IMediaControllerMemento, IPreviewController,
                                  IRenderController, IDataController, INetworkController, IDisposable, ISurfaceMemento, IPlaylistEditorMemento,
                                  IFirmwareUpdateController
    {
        /// <summary>
        /// Every forwarded event is posted through this dispatcher with BeginInvoke, so subscribers
        /// of this class run wherever the UI dispatcher runs its work, not inside the sub
        /// controller's raise.
        /// </summary>
        private readonly IDispatcher uiDispatcher;
        /// <summary>
        /// Taken from the same dispatcher registry as uiDispatcher, under the Logic id.
        /// </summary>
        private readonly IDispatcher logicDispatcher;

        /// <summary>
        /// Shared hub: the constructor gives every other controller except the player and
        /// pack-and-go ones a reference back to this single instance.
        /// </summary>
        private readonly DataController dataController;
        private readonly MediaController mediaController;
        private readonly NetworkController networkController;
        private readonly PreviewController previewController;
        private readonly RenderController renderController;
        private readonly WallController wallController;
        private readonly SlicerController slicerController;
        /// <summary>
        /// The render controller is handed this wrapper rather than slicerController itself, so it
        /// reaches the slicer only through the separator.
        /// </summary>
        private readonly SlicerThreadSeparator slicerThreadSeparator;
        private readonly PlayerController playerController;
        /// <summary>
        /// One instance is shared by the network and firmware update controllers, so both reach
        /// playerController through the same wrapper.
        /// </summary>
        private readonly PlayerThreadSeparator playerThreadSeparator;
        private readonly PackAndGoController packAndGoController;
        /// <summary>
        /// Only the data controller receives this wrapper; nothing else in this class uses
        /// packAndGoController directly after construction.
        /// </summary>
        private readonly PackAndGoThreadSeparator packAndGoThreadSeparator;
        private readonly FirmwareUpdateController firmwareUpdateController;

        /// <summary>
        /// Assigned only as the constructor's last step, so it stays at its previous value (null at
        /// first) until a MainController is fully wired. A later construction overwrites it.
        /// </summary>
        public static MainController Instance { get; set; }
        
        public MainController()
        {
            // Both dispatchers are fetched before any sub controller is built. The forwarding
            // lambdas capture the uiDispatcher field through this object, so it must hold its
            // value by the time subscriptions run.
            uiDispatcher = SELVEVIK.Common.SystemServices.Dispatchers[SELVEVIK.Common.Dispatch.DispatcherId.Ui];
            logicDispatcher = SELVEVIK.Common.SystemServices.Dispatchers[SELVEVIK.Common.Dispatch.DispatcherId.Logic];
            mediaController = new MediaController();
            // Created before playerThreadSeparator, which wraps it on the next statement.
            playerController = new PlayerController();
            
            playerThreadSeparator = new PlayerThreadSeparator(playerController);
            // The network controller and the firmware update controller below receive the same
            // separator object, not separate wrappers.
            networkController = new NetworkController(playerThreadSeparator);
            firmwareUpdateController = new FirmwareUpdateController(playerThreadSeparator);
            previewController = new PreviewController();
            wallController = new WallController();
            slicerController = new SlicerController();
            // The separator has to exist before the render controller on the next line, which
            // takes it as its only constructor argument.
            slicerThreadSeparator = new SlicerThreadSeparator(slicerController);
            renderController = new RenderController(slicerThreadSeparator);
            // Built before its separator, which is in turn built before the data controller that
            // needs it.
            packAndGoController = new PackAndGoController();
            packAndGoThreadSeparator = new PackAndGoThreadSeparator(packAndGoController);
            // Built after every controller named in the initializer, because the initializer reads
            // those fields. Moved earlier, it would receive null for each one not yet assigned. It
            // also needs packAndGoThreadSeparator from the line above.
            dataController = new DataController(packAndGoThreadSeparator)
                {
                    MediaController = mediaController,
                    WallController = wallController,
                    PreviewController = previewController,
                    RenderController = renderController,
                    NetworkController = networkController
                }; // create last to ensure mediaController and wallController is created


            // Closes the two-way links: these controllers were constructed before dataController
            // existed, so the reference can only be set now. Slicer and firmware controllers get
            // the back-reference as well, although the data controller's initializer does not name
            // them.
            mediaController.DataController = dataController;
            previewController.DataController = dataController;
            wallController.DataController = dataController;
            renderController.DataController = dataController;
            networkController.DataController = dataController;
            slicerController.DataController = dataController;
            firmwareUpdateController.DataController = dataController;
            
            // Subscriptions start only after all controllers and links exist. Any event a sub
            // controller raised earlier, for example while being constructed or linked, would not
            // reach this class's subscribers.
            SubscribeToMediaController();
            SubscribeToDataController();
            SubscribeToWallController();
            SubscribeToPreviewController();
            SubscribeToRenderController();
            SubscribeToNetworkController();
            SubscribeToSurfaceMemento();
            SubscribeToPlaylistEditorMemento();
            SubscribeToFirmwareUpdateController();

            // Last step, so if any earlier constructor or subscription throws, Instance is not
            // changed to a partly built object.
            Instance = this;
        }

        /// <summary>
        /// Forwards five firmware update events. Each handler reads this class's event at the
        /// moment the firmware controller raises it, not when the UI dispatcher later runs the
        /// call.
        /// </summary>
        private void SubscribeToFirmwareUpdateController()
        {
            firmwareUpdateController.UpdatePanelsFailed += (s, e) =>
                {
                    // Copying the event into a local means the null test and the later invocation
                    // use the same delegate. A subscriber added after the raise but before the
                    // dispatcher runs the call misses it. One removed in that gap still receives
                    // it.
                    var handler = UpdatePanelsFailed;
                    if (handler != null)
                    {
                        // The firmware controller's own sender is dropped; UI subscribers always
                        // see this MainController as sender and the original args object
                        // unchanged.
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            firmwareUpdateController.UpdatedPanels += (s, e) =>
                {
                    // The same pattern repeats for each remaining firmware event; only the source
                    // event and the target event differ.
                    var handler = UpdatedPanels;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            firmwareUpdateController.UpdatingPanelChanged += (s, e) =>
                {
                    var handler = UpdatingPanelChanged;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            firmwareUpdateController.UpdatingPanels += (s, e) =>
                {
                    var handler = UpdatingPanels;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            firmwareUpdateController.UpdateablePanels += (s, e) =>
                {
                    var handler = UpdateablePanels;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
        }

        /// <summary>
        /// Forwards twelve render controller events, covering start, failure, completion,
        /// cancellation, empty inputs, settings, progress and frames. Each is forwarded through the
        /// same null-checked post to uiDispatcher.
        /// </summary>
        private void SubscribeToRenderController()
        {
            renderController.StartingRendering += (s, e) =>
                {
                    var handler = StartingRendering;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            renderController.StartRenderingFailed += (s, e) =>
                {
                    var handler = StartRenderingFailed;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            renderController.FinishedRendering += (s, e) =>
                {
                    var handler = FinishedRendering;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            renderController.CanceledRendering += (s, e) =>
                {
                    var handler = CanceledRendering;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            // Problems with inputs, such as a wall without panels, no playlist or an empty
            // playlist, arrive as their own events rather than as args on a failure event. A UI
            // that wants all of them must subscribe to each one separately.
            renderController.NoPanelsOnWall += (s, e) =>
                {
                    var handler = NoPanelsOnWall;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            renderController.NoPlaylistToRender += (s, e) =>
                {
                    var handler = NoPlaylistToRender;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };

            renderController.EmptyPlaylistRendering += (s, e) =>
                {
                    var handler = EmptyPlaylistRendering;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            renderController.RenderSettingsChanged += (s, e) =>
                {
                    var handler = RenderSettingsChanged;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            // Each progress raise becomes its own queued UI call; nothing here merges or drops
            // updates. Ten raises before the UI dispatcher runs therefore produce ten separate
            // handler calls, each with its own args.
            renderController.RenderProgressUpdated += (s, e) =>
                {
                    var handler = RenderProgressUpdated;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            // Frame updates are forwarded the same way as progress, one posted call per raise,
            // with the args object passed through as is.
            renderController.RenderFrameUpdated += (s, e) =>
                {
                    var handler = RenderFrameUpdated;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };

            // Failure to grab a frame from a playlist item has its own event, separate from
            // FailedRendering below, so a handler for one does not see the other.
            renderController.FailedFrameGrabbingPlaylistItem += (s,e) =>
                {
                    var handler = FailedFrameGrabbingPlaylistItem;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
            renderController.FailedRendering += (s, e) =>
                {
                    var handler = FailedRendering;
                    if (handler != null)
                    {
                        uiDispatcher.BeginInvoke(() => handler(this, e));
                    }
                };
        }

        /// <summary>
        /// Forwards seven preview controller events: the four playback state changes, the start of
        /// each playlist item, mode changes and wall offset changes.
        /// </summary>
        private void SubscribeToPreviewController()
        {
            // The preview controller's sender is replaced with this object, as in every other
            // forwarding handler, so preview subscribers cannot tell the source controller from
            // the sender.
            previewController.StartPlayingPreview += (s, e) => 
                                        {
                                            var handler = StartPlayingPreview;
                                            if (handler != null)
                                            {
                                                uiDispatcher.BeginInvoke(() => handler(this, e));
                                            }
                                        };

            previewController.StopPlayingPreview += (s, e) =>
                                       {
                                           var handler = StopPlayingPreview;
                                           if (handler != null)
                                           {
                                               uiDispatcher.BeginInvoke(() => handler(this, e));
                                           }
                                       };
            previewController.PausePlayingPreview += (s, e) =>
                                       {
                                           var handler = PausePlayingPreview;
                                           if (handler != null)
                                           {
                                               uiDispatcher.BeginInvoke(() => handler(this, e));
                                           }
                                       };
            previewController.ContinuePlayingPreview += (s, e) =>
                                       {
                                           var handler = ContinuePlayingPreview;
                                           if (handler != null)
                                           {
                                               uiDispatcher.BeginInvoke(() => handler(this, e));
                                           }
                                       };
            // Raised per playlist item, separately from StartPlayingPreview, so a preview start
            // may be followed by one or more of these as items begin.
            previewController.StartPlayingPlaylistItem += (s, e) =>
                                        {
                                            var handler = StartPlayingPlaylistItem;
                                            if (handler != null)
                                            {
                                                uiDispatcher.BeginInvoke(() => handler(this, e));
                                            }
                                        };

            // Mode and offset changes use the same dispatch path as playback events. A subscriber
            // reacting to both sees them in the order the dispatcher runs the posted calls.
            previewController.PreviewModeChanged += (s, e) =>
                                    {
                                        var handler = PreviewModeChanged;
                                        if (handler != null)
                                        {
                                            uiDispatcher.BeginInvoke(() => handler(this, e));
                                        }
                                    };

            previewController.WallOffsetChanged += (s, e) =>
                                          {
                                              var handler = WallOffsetChanged;
                                              if (handler != null)
                                              {
                                                  uiDispatcher.BeginInvoke(() => handler(this, e));
                                              }
                                          };
        }

        /// <summary>
        /// Forwards six wall controller events: panel added, updated and removed, plus wall
        /// created, updated and removed.
        /// </summary>
        private void SubscribeToWallController()
        {
            // The args reach UI subscribers as the same object the wall controller raised with, so
            // anything the wall controller changes in it before the UI call runs is what the
            // subscriber will read.
            wallController.WallPanelAdded += (s, e) =>
                                           {
                                               var handler = WallPanelAdded;
                                               if (handler != null)
                                               {
                                                   uiDispatcher.BeginInvoke(() => handler(this, e));
                                               }
                                           };

            wallController.WallPanelUpdated += (s, e) =>
                                             {
                                                 var handler = WallPanelUpdated;
                                                 if (handler != null)
                                                 {
                                                     uiDispatcher.BeginInvoke(() => handler(this, e));
                                                 }
                                             };

            wallController.NewWallCreated += (s, e) =>
                                           {
                                               var handler = NewWallCreated;
                                               if (handler != null)
                                               {
                                                   uiDispatcher.BeginInvoke(() => handler(this, e));
                                               }
                                           };

            wallController.WallUpdated += (s, e) =>
                                        {
                                            var handler = WallUpdated;
                                            if (handler != null)
                                            {
                                                uiDispatcher.BeginInvoke(() => handler(this, e));
                                            }
                                        };

            // Wall removal and panel removal are separate events, so a subscriber for
            // WallPanelRemoved does not receive WallRemoved through this class.
            wallController.WallRemoved += (s, e) =>
                                        {
                                            var handler = WallRemoved;
                                            if (handler != null)
                                            {
                                                uiDispatcher.BeginInvoke(() => handler(this, e));
                                            }
                                        };

            // Like every handler in this class, this is an anonymous lambda, so the constructor's
            // subscription cannot be detached later by referring to the same handler.
            wallController.WallPanelRemoved += (s, e) =>
                                             {
                                                 var handler = WallPanelRemoved;
                                                 if (handler != null)
                                                 {
                                                     uiDispatcher.BeginInvoke(() => handler(this, e));
                                                 }
                                             };
        }

	}
}
