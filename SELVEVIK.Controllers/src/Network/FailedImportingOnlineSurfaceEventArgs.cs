/*
 * Carries a failure message and the exception that caused it to event subscribers.
 */
using System;

namespace SELVEVIK.Controllers.Network
{
    public class FailedImportingOnlineSurfaceEventArgs : EventArgs
    {
        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
