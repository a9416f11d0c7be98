/*
 * Wraps another ISlicerController so that its work and its notifications each go through a
 * dispatcher. The three Start calls are queued onto the Slicer dispatcher and return at once,
 * while cancellation is passed straight through on the caller's thread. Each event from the
 * wrapped controller is re-raised with this object as sender and queued onto the Logic dispatcher,
 * so subscribers run there rather than inside the code that raised it. Construction fails unless
 * both dispatchers are registered in SystemServices.
 */
using System;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using System.Collections.Generic;
using SELVEVIK.Controllers.Render;

namespace SELVEVIK.Controllers.Slicer
{
    public class SlicerThreadSeparator : ControllerBase, ISlicerController
    {
        /// <summary>
        /// Every Start call is queued here with BeginInvoke, so callers never wait for rendering to
        /// begin or finish.
        /// </summary>
        readonly IDispatcher renderDispatcher;
        /// <summary>
        /// Every forwarded event is queued here.
        /// </summary>
        readonly IDispatcher logicDispatcher;
        readonly ISlicerController slicerController;

        /// <summary>
        /// Subscribers get this wrapper as sender and the wrapped controller's own event-args
        /// object, unchanged.
        /// </summary>
        public event EventHandler<FinishedRenderingPlaylistItemEventArgs> FinishedRenderingPlaylistItem;
        public event EventHandler CancelledRenderingPlaylistItem;
        public event EventHandler<SlicingProgressUpdatedEventArgs> SlicingProgressUpdated;
        public event EventHandler<SlicingFrameUpdatedEventArgs> SlicingFrameUpdated;
        public event EventHandler FinishedRenderingPlaylists;

        public event EventHandler<FailedRenderingEventArgs> FailedRendering;
        public event EventHandler<FailedFrameGrabbingPlaylistItemEventArgs> FailedFrameGrabbingPlaylistItem;

        public SlicerThreadSeparator(ISlicerController slicerController)
        {
            this.slicerController = slicerController;

            // slicerController is stored before the lookups; if either lookup throws, construction
            // fails before any handler is attached to it.
            try
            {
                renderDispatcher = SystemServices.Dispatchers[DispatcherId.Slicer];
            }
            catch
            {
                // Any lookup failure, whatever its type, becomes this plain Exception.
                throw new Exception("The slicer dispatcher has not been registered.");
            }

            try
            {
                logicDispatcher = SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                throw new Exception("The logic dispatcher has not been registered.");
            }

            // Subscribes once, for the life of this object; Dispose disposes the wrapped
            // controller. Every event below is forwarded the same way.
            SubscribeToSlicerController();
        }

        /// <summary>
        /// Each handler copies the public event into a local when the wrapped event fires, so the
        /// null check and the queued call use the same delegate. If nobody is subscribed at that
        /// moment nothing is queued, and a subscriber added before the queued call runs is not
        /// invoked for that event.
        /// </summary>
        void SubscribeToSlicerController()
        {
            slicerController.FinishedRenderingPlaylistItem += (s, e) =>
            {
                var handler = FinishedRenderingPlaylistItem;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
            slicerController.CancelledRenderingPlaylistItem += (s, e) =>
            {
                var handler = CancelledRenderingPlaylistItem;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
            slicerController.SlicingProgressUpdated += (s, e) =>
            {
                var handler = SlicingProgressUpdated;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
            slicerController.SlicingFrameUpdated += (s, e) =>
            {
                var handler = SlicingFrameUpdated;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
            slicerController.FinishedRenderingPlaylists += (s, e) =>
            {
                var handler = FinishedRenderingPlaylists;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
            slicerController.FailedFrameGrabbingPlaylistItem += (s, e) =>
            {
                var handler = FailedFrameGrabbingPlaylistItem;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
            slicerController.FailedRendering += (s, e) =>
            {
                var handler = FailedRendering;
                if (handler != null)
                    logicDispatcher.BeginInvoke(() => handler(this, e));
            };
        }

        #region ISlicerController Implementation
        /// <summary>
        /// The Dictionary is captured by reference, so entries changed before the queued call runs
        /// are what the wrapped controller sees.
        /// </summary>
        public void StartRendering(WallData wallData, Dictionary<string, ILcfGenerator> lcfGenerators)
        {
            renderDispatcher.BeginInvoke(() => slicerController.StartRendering(wallData, lcfGenerators));
        }

        public void StartRenderingPlaylistItem(PlaylistItem playlistItem, WallOffset wallOffset, int currentLcfPlaylistId)
        {
            renderDispatcher.BeginInvoke(() => slicerController.StartRenderingPlaylistItem(playlistItem, wallOffset, currentLcfPlaylistId));
        }

        /// <summary>
        /// The List is captured by reference, not copied; editing it before the queued call runs
        /// changes what is rendered.
        /// </summary>
        public void StartRenderingPlaylists(List<Playlist> playlists)
        {
            renderDispatcher.BeginInvoke(() => slicerController.StartRenderingPlaylists(playlists));
        }

        /// <summary>
        /// Not queued: this runs at once on the caller's thread. A cancel issued right after a
        /// Start can therefore reach the wrapped controller before that Start has left the Slicer
        /// dispatcher's queue.
        /// </summary>
        public void CancelRenderingPlaylistItem()
        {
            slicerController.CancelRenderingPlaylistItem();
        }

        /// <summary>
        /// Outside subscribers are dropped first, then the wrapped controller is disposed, which
        /// removes the forwarding handlers from it.
        /// </summary>
        public override void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
            (slicerController as IDisposable)?.Dispose();
        }
        #endregion ISlicerController Implementation
    }
}
