using System;

namespace SELVEVIK.Controls.UserControls.Firmware
{
    /// <summary>
    /// The outcome of a firmware update run: how many panels were updated and how many failed.
    /// </summary>
    public class FirmwareUpdateFinished : EventArgs
    {
        public int SuccessfulUpdates { get; set; }

        public int FailedUpdates { get; set; }

        /// <summary>
        /// True when no panel failed.
        /// </summary>
        public bool Success
        {
            get { return FailedUpdates == 0; }
        }
    }
}
