/*
 * Renders the project to an LCF file named by the caller, through separate PrepareRendering and
 * StartRendering calls, and can be cancelled. Events report start, failure to start, finish,
 * cancellation, failure, settings changes, progress and frame updates. Further events flag a wall
 * without panels, no playlist to render, an empty playlist, and a playlist item whose frames could
 * not be grabbed.
 */
using System;
using SELVEVIK.Controllers.Slicer;

namespace SELVEVIK.Controllers.Render
{
    public interface IRenderController : IDisposable
    {
        event EventHandler StartingRendering;
        event EventHandler<StartRenderingFailedEventArgs> StartRenderingFailed;
        event EventHandler FinishedRendering;
        event EventHandler CanceledRendering;
        event EventHandler NoPanelsOnWall;
        event EventHandler NoPlaylistToRender;
        event EventHandler<EmptyPlaylistRenderingEventArgs> EmptyPlaylistRendering;
        event EventHandler<RenderSettingsChangedEventArgs> RenderSettingsChanged;
        event EventHandler<RenderProgressUpdatedEventArgs> RenderProgressUpdated;
        event EventHandler<RenderFrameUpdatedEventArgs> RenderFrameUpdated;
        event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem;
        event EventHandler<FailedRenderingEventArgs> FailedRendering;

        void PrepareRendering(string lcfFileName);
        void StartRendering(string lcfFileName);
        void CancelRendering();
    }
}
