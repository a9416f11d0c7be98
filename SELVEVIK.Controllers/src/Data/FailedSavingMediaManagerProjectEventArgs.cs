/*
 * Holds an exception and a message describing a failed media-manager project save.
 */
namespace SELVEVIK.Controllers.Data
{
    using System;

    public class FailedSavingMediaManagerProjectEventArgs : EventArgs
    {
        public Exception Exception { get; set; }

        public string Message { get; set; }
    }
}
