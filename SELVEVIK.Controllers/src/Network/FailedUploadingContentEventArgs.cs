/*
 * Holds the exception behind a failed content upload.
 */
using System;

namespace SELVEVIK.Controllers.Network
{
    public class FailedUploadingContentEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }
}
