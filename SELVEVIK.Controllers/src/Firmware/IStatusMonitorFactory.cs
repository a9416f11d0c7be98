/*
 * Creates a status monitor bound to one given network configuration.
 */
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Firmware
{
    public interface IStatusMonitorFactory
    {
        IStatusMonitor Create(NetworkConfiguration config);
    }
}
