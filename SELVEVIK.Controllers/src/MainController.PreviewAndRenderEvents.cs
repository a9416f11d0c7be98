using System;
using SELVEVIK.Common;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Firmware;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Slicer;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers {
   public partial class MainController : ControllerBase, IWallController, IMediaController, IMediaControllerMemento, IPreviewController, IRenderController, IDataController, INetworkController, IDisposable, ISurfaceMemento, IPlaylistEditorMemento, IFirmwareUpdateController {
      #region IPreviewController
      /// <summary>
      /// Each event is field-like, so code that raises it reads the event as a delegate. Adding the same
      /// handler twice makes it run twice per raise. Removing takes out only its last occurrence,
      /// and removing a handler that was never added changes nothing.
      /// </summary>
      public event EventHandler PausePlayingPreview;

      public event EventHandler ContinuePlayingPreview;

      public event EventHandler<StartPlayingPlaylistItemEventArgs> StartPlayingPlaylistItem;

      public event EventHandler<PreviewModeChangedEventArgs> PreviewModeChanged;

      public event EventHandler<WallOffsetChangedEventArgs> WallOffsetChanged;
      #endregion

      #region IRenderController       
      /// <summary>
      /// A handler left subscribed keeps its target object reachable from this controller for as
      /// long as the field holds it, so short-lived listeners should remove their handlers.
      /// </summary>
      public event EventHandler StartingRendering;

      public event EventHandler<StartRenderingFailedEventArgs> StartRenderingFailed;

      public event EventHandler FinishedRendering;

      public event EventHandler CanceledRendering;

      public event EventHandler NoPanelsOnWall;

      public event EventHandler NoPlaylistToRender;

      public event EventHandler<EmptyPlaylistRenderingEventArgs> EmptyPlaylistRendering;

      public event EventHandler<RenderSettingsChangedEventArgs> RenderSettingsChanged;

      public event EventHandler<RenderProgressUpdatedEventArgs> RenderProgressUpdated;

      public event EventHandler<RenderFrameUpdatedEventArgs> RenderFrameUpdated;

      public event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem;

      public event EventHandler<FailedRenderingEventArgs> FailedRendering;
      #endregion

      #region ISurfaceMemento
      /// <summary>
      /// Begin and End are separate events with separate fields. A listener that pairs them has to
      /// subscribe to both, because nothing links the two.
      /// </summary>
      public event EventHandler RedoSurfaceConfiguratorBegin;

      public event EventHandler RedoSurfaceConfiguratorEnd;

      public event EventHandler UndoSurfaceConfiguratorBegin;

      public event EventHandler UndoSurfaceConfiguratorEnd;
      #endregion
      #region IPlaylistEditorMemento
      public event EventHandler RedoPlaylistEditorBegin;

      public event EventHandler RedoPlaylistEditorEnd;

      public event EventHandler UndoPlaylistEditorBegin;

      public event EventHandler UndoPlaylistEditorEnd;

      public event EventHandler UpdatingPanels;

      public event EventHandler UpdatedPanels;
      #endregion
   }

}
