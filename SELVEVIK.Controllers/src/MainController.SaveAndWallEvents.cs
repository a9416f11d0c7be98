/*
 * Declares the events of the partial MainController that subscribers attach to for pack-and-go
 * progress and failure, project saving and loading, application closing, surface export, wall and
 * panel changes, and preview playback.
 */
using System;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Firmware;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.PackAndGo;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Wall;

namespace SELVEVIK.Controllers
{
    /// <summary>
    /// The <see cref="MainController" /> is used as a facade for all underlying controllers.
    /// </summary>
    public partial class MainController : ControllerBase, IWallController, IMediaController, IMediaControllerMemento, IPreviewController, IRenderController, IDataController, INetworkController, IDisposable, ISurfaceMemento, IPlaylistEditorMemento, IFirmwareUpdateController
    {
        /// <summary>
        /// Field-like events stay null until a handler is attached, so any code raising them must
        /// check for null or use a null-conditional invoke.
        /// </summary>
        public event EventHandler<FailedPackingEventArgs> FailedPacking;
        public event EventHandler<ProgressPackingEventArgs> ProgressPacking;
        public event EventHandler<RecentProjectsChangedEventArgs> RecentProjectsChanged;
        /// <summary>
        /// Both save prompts carry the same SaveWorkflowPackageEventArgs type, so one handler
        /// method can serve either event.
        /// </summary>
        public event EventHandler<SaveWorkflowPackageEventArgs> AskForSaveWanted;
        public event EventHandler<SaveWorkflowPackageEventArgs> AskForSaveLocation;
        /// <summary>
        /// Plain EventHandler events such as this one carry no payload, so handlers receive only
        /// the sender and EventArgs.
        /// </summary>
        public event EventHandler ProjectSaving;
        public event EventHandler ProjectSaved;
        public event EventHandler<FailedSavingProjectEventArgs> FailedSavingProject;
        public event EventHandler CloseApplication;
        public event EventHandler ClosingApplication;
        public event EventHandler LoadProjectAction;
        public event EventHandler PackAndGoAction;
        public event EventHandler UploadAction;
        public event EventHandler<ProjectChangedEventArgs> ProjectChanged;
        public event EventHandler SurfaceExporting;
        public event EventHandler SurfaceExported;
        public event EventHandler<FailedExportingSurfaceEventArgs> FailedExportingSurface;
        /// <summary>
        /// Each wall and panel change has its own event and argument type, so subscribers can pick
        /// only the changes they need.
        /// </summary>
        public event EventHandler<WallPanelAddedEventArgs> WallPanelAdded;
        public event EventHandler<WallPanelUpdatedEventArgs> WallPanelUpdated;
        public event EventHandler<NewWallCreatedEventArgs> NewWallCreated;
        public event EventHandler<WallUpdatedEventArgs> WallUpdated;
        public event EventHandler<WallRemovedEventArgs> WallRemoved;
        public event EventHandler<WallPanelRemovedEventArgs> WallPanelRemoved;
        public event EventHandler<StartPlayingPreviewEventArgs> StartPlayingPreview;
        /// <summary>
        /// Unlike StartPlayingPreview, this event carries no arguments.
        /// </summary>
        public event EventHandler StopPlayingPreview;
    }
}
