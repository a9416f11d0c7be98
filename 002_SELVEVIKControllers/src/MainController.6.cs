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
      /// Each event stores its handlers in a delegate field through explicit add and remove
      /// accessors, so code that raises it invokes that field, not the event. Adding the same
      /// handler twice makes it run twice per raise. Removing takes out only its last occurrence,
      /// and removing a handler that was never added changes nothing.
      /// </summary>
      public event EventHandler PausePlayingPreview {
         add { acu += value; }

         remove { acu -= value; }
      }

      public event EventHandler ContinuePlayingPreview {
         add { acv += value; }

         remove { acv -= value; }
      }

      public event EventHandler<StartPlayingPlaylistItemEventArgs> StartPlayingPlaylistItem {
         add { acw += value; }

         remove { acw -= value; }
      }

      public event EventHandler<PreviewModeChangedEventArgs> PreviewModeChanged {
         add { acx += value; }

         remove { acx -= value; }
      }

      public event EventHandler<WallOffsetChangedEventArgs> WallOffsetChanged {
         add { acy += value; }

         remove { acy -= value; }
      }
      #endregion

      #region IRenderController       
      /// <summary>
      /// A handler left subscribed keeps its target object reachable from this controller for as
      /// long as the field holds it, so short-lived listeners should remove their handlers.
      /// </summary>
      public event EventHandler StartingRendering {
         add { acz += value; }

         remove { acz -= value; }
      }

      public event EventHandler<StartRenderingFailedEventArgs> StartRenderingFailed {
         add { ada += value; }

         remove { ada -= value; }
      }

      public event EventHandler FinishedRendering {
         add { adb += value; }

         remove { adb -= value; }
      }

      public event EventHandler CanceledRendering {
         add { adc += value; }

         remove { adc -= value; }
      }

      public event EventHandler NoPanelsOnWall {
         add { ade += value; }

         remove { ade -= value; }
      }

      public event EventHandler NoPlaylistToRender {
         add { adf += value; }

         remove { adf -= value; }
      }

      public event EventHandler<EmptyPlaylistRenderingEventArgs> EmptyPlaylistRendering {
         add { adg += value; }

         remove { adg -= value; }

      }

      public event EventHandler<RenderSettingsChangedEventArgs> RenderSettingsChanged {
         add { adh += value; }

         remove { adh -= value; }
      }

      public event EventHandler<RenderProgressUpdatedEventArgs> RenderProgressUpdated {
         add { adi += value; }

         remove { adi -= value; }
      }

      public event EventHandler<RenderFrameUpdatedEventArgs> RenderFrameUpdated {
         add { adj += value; }

         remove { adj -= value; }
      }

      public event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem {
         add { adk += value; }

         remove { adk -= value; }
      }

      public event EventHandler<FailedRenderingEventArgs> FailedRendering {
         add { adl += value; }

         remove { adl -= value; }
      }
      #endregion

      #region ISurfaceMemento
      /// <summary>
      /// Begin and End are separate events with separate fields. A listener that pairs them has to
      /// subscribe to both, because these accessors do not link the two.
      /// </summary>
      public event EventHandler RedoSurfaceConfiguratorBegin {
         add { adm += value; }

         remove { adm -= value; }
      }

      public event EventHandler RedoSurfaceConfiguratorEnd {
         add { adn += value; }

         remove { adn -= value; }
      }

      public event EventHandler UndoSurfaceConfiguratorBegin {
         add { ado += value; }

         remove { ado -= value; }
      }

      public event EventHandler UndoSurfaceConfiguratorEnd {
         add { adp += value; }

         remove { adp -= value; }
      }
      #endregion
      #region IPlaylistEditorMemento
      public event EventHandler RedoPlaylistEditorBegin {
         add { adq += value; }

         remove { adq -= value; }
      }

      public event EventHandler RedoPlaylistEditorEnd {
         add { adr += value; }

         remove { adr -= value; }
      }

      public event EventHandler UndoPlaylistEditorBegin {
         add { ads += value; }

         remove { ads -= value; }
      }

      public event EventHandler UndoPlaylistEditorEnd {
         add { adt += value; }

         remove { adt -= value; }
      }

      public event EventHandler UpdatingPanels {
         add { adu += value; }

         remove { adu -= value; }
      }

      public event EventHandler UpdatedPanels {
         add { adv += value; }

         remove { adv -= value; }
      }
      #endregion
   }

}
