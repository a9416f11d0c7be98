/*
 * Carries the host, port and exception of a failed HTTP operation.
 */
using System;

namespace SELVEVIK.Controllers.Network.Http
{
    public class FailedEventArgs : EventArgs
    {
        public string Host { get; set; }

        public uint Port { get; set; }

        public Exception Exception { get; set; }
    }
}
