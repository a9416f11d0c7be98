/*
 * WaitForOnline and WaitForOffline return nothing, so callers learn the outcome from the Online,
 * Offline and Timeout events.
 */
using System;

namespace SELVEVIK.Controllers.Firmware
{
    public interface IStatusMonitor
    {
        event EventHandler Online;
        event EventHandler Offline;
        event EventHandler Timeout;

        void WaitForOnline(TimeSpan timeout);
        void WaitForOffline(TimeSpan timeout);
    }
}
