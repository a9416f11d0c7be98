/*
 * Event data carrying one frame as a System.Drawing Bitmap.
 */
using System;
using System.Drawing;

namespace SELVEVIK.Controllers.Render
{
    public class RenderFrameUpdatedEventArgs : EventArgs
    {
        public Bitmap Frame { get; set; }
    }
}
