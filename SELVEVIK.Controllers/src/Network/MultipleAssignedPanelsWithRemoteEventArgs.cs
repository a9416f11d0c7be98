/*
 * Event data carrying only the count held in PanelsWithRemote.
 */
using System;

namespace SELVEVIK.Controllers.Network
{
    public class MultipleAssignedPanelsWithRemoteEventArgs : EventArgs
    {
        public int PanelsWithRemote { get; set; }
    }
}
