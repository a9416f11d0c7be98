using System;

namespace SELVEVIK.Controllers.Slicer
{
    /// <summary>
    /// Decodes the frames of one media file. Events are raised on the grabber's own thread.
    /// </summary>
    public interface IFrameGrabber : IDisposable
    {
        /// <summary>
        /// Raised for each frame in order; the handler owns the bitmap.
        /// </summary>
        event EventHandler<FrameGrabbedEventArgs> FrameGrabbed;

        /// <summary>
        /// Raised once when the end of the file is reached.
        /// </summary>
        event EventHandler Grabbed;

        /// <summary>
        /// Raised once after Cancel, instead of Grabbed.
        /// </summary>
        event EventHandler GrabbedCancelled;

        /// <summary>
        /// Length of the media in seconds.
        /// </summary>
        double TotalDuration { get; }

        void Grab();

        void Cancel();
    }
}
