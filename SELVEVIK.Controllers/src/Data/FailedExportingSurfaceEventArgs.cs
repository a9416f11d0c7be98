/*
 * Carries the exception of a failed surface export to event handlers.
 */
using System;

namespace SELVEVIK.Controllers.Data
{
    public class FailedExportingSurfaceEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public FailedExportingSurfaceEventArgs()
        {
        }
    }
}
