/*
 * Event data carrying a text reason why a panel update run failed.
 */
using System;

namespace SELVEVIK.Controllers.Firmware
{
    public class UpdatePanelsFailedEventArgs : EventArgs
    {
        public string Reason { get; set; }
    }
}
