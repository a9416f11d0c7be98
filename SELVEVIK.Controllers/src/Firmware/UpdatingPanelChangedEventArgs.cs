/*
 * Event data carrying one panel's updated status and, for failures, a message.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Firmware
{
    public class UpdatingPanelChangedEventArgs : EventArgs
    {
        public FirmwareUpdateStatus UpdateStatus { get; set; }
        public string Message { get; set; }
    }
}
