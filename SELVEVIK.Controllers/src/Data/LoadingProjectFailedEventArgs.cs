/*
 * Carries a reason string that only the constructor sets, so handlers cannot change it.
 */
namespace SELVEVIK.Controllers.Data
{
    using System;

    public class LoadingProjectFailedEventArgs : EventArgs
    {
        public string Reason { get; private set; }

        public LoadingProjectFailedEventArgs(string reason)
        {
            Reason = reason;
        }
    }
}
