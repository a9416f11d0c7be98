/*
 * Event data carrying one frame as a System.Drawing Bitmap.
 */
using SELVEVIK.Models;
using System;
using System.Drawing;

namespace SELVEVIK.Controllers.Slicer
{
    public class SlicingFrameUpdatedEventArgs : EventArgs
    {
        public Bitmap Frame { get; set; }
    }
}
