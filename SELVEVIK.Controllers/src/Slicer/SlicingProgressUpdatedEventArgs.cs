using System;

namespace SELVEVIK.Controllers.Slicer
{
    /// <summary>
    /// EventsArgs class for the Slicing Progress.
    /// </summary>
    public class SlicingProgressUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Represents the progress level of the slicing process
        /// </summary>
        public double Progress { get; set; }
    }
}
