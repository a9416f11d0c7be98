/*
 * Adds the exception that caused the failure to the inherited NetworkConfiguration.
 */
using System;

namespace SELVEVIK.Controllers.Network
{
    public class ControlCommandFailedEventArgs : ControlCommandEventArgs
    {
        public Exception Exception { get; set; }
    }
}
