/*
 * Carries the exception of a failed project save to event handlers.
 */
using System;

namespace SELVEVIK.Controllers.Data
{
    public class FailedSavingProjectEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public FailedSavingProjectEventArgs()
        {
        }
    }
}
