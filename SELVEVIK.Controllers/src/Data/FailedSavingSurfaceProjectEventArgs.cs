/*
 * Carries only a message text for a failed surface project save.
 */
using System;

namespace SELVEVIK.Controllers.Data
{
    public class FailedSavingSurfaceProjectEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
