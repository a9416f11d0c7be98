/*
 * Carries a reason string, which is set once through the constructor and can be replaced later.
 */
namespace SELVEVIK.Controllers.Data
{
    using System;

    public class ImportingSurfaceFailedEventArgs : EventArgs
    {
        public string Reason { get; set; }

        public ImportingSurfaceFailedEventArgs(string reason)
        {
            Reason = reason;
        }
    }
}
