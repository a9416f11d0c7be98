/*
 * Event data reporting packing progress as a double, settable by the raiser.
 */
using System;

namespace SELVEVIK.Controllers.PackAndGo
{
    public class ProgressPackingEventArgs : EventArgs
    {
        public double Progress { get; set; }
    }
}
