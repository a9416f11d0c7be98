/*
 * Event data with two progress values, both settable by whoever raises it.
 */
using System;

namespace SELVEVIK.Controllers.Render
{
    public class RenderProgressUpdatedEventArgs : EventArgs
    {
        public double TotalRenderProgress { get; set; }
        public double PlaylistItemProgress { get; set; }
    }
}
