using System;
using System.Drawing;

namespace SELVEVIK.Controllers.Slicer
{
    public class FrameGrabbedEventArgs : EventArgs
    {
        public Bitmap Frame { get; set; }

        /// <summary>
        /// Seconds the frame is shown.
        /// </summary>
        public double Duration { get; set; }
    }
}
