/*
 * Renders playlists into LCF output. StartRendering receives the WallData and a dictionary of
 * ILcfGenerator instances keyed by string. StartRenderingPlaylists takes the playlists, and
 * StartRenderingPlaylistItem renders one item with a WallOffset into a given LCF playlist id.
 * Events report progress, frame updates, per-item finish or cancellation, overall finish,
 * rendering failures and failed frame grabbing.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Slicer
{
    public interface ISlicerController
    {
        event EventHandler<FinishedRenderingPlaylistItemEventArgs> FinishedRenderingPlaylistItem;
        event EventHandler CancelledRenderingPlaylistItem;
        event EventHandler<SlicingProgressUpdatedEventArgs> SlicingProgressUpdated;
        event EventHandler<SlicingFrameUpdatedEventArgs> SlicingFrameUpdated;
        event EventHandler FinishedRenderingPlaylists;
        event EventHandler<FailedRenderingEventArgs> FailedRendering;
        event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem;

        void StartRendering(WallData wallData, Dictionary<string, ILcfGenerator> lcfGenerators);
        void StartRenderingPlaylistItem(PlaylistItem playlistItem, WallOffset wallOffset, int currentLcfPlaylistId);
        void StartRenderingPlaylists(List<Playlist> playlists);
        void CancelRenderingPlaylistItem();
    }
}
