/*
 * Wraps the exception that made packing fail.
 */
using System;

namespace SELVEVIK.Controllers.PackAndGo
{
    public class FailedPackingEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }
}
