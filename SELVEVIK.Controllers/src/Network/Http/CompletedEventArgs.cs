/*
 * Carries the address and port of a completed HTTP operation.
 */
using System;

namespace SELVEVIK.Controllers.Network.Http
{
    public class CompletedEventArgs : EventArgs
    {
        public string Address { get; set; }

        public uint Port { get; set; }
    }
}
