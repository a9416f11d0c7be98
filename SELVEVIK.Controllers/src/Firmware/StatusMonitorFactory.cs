/*
 * Builds a StatusMonitor for a given network configuration, passing the dispatcher fixed at
 * construction and a new WebServiceFactory each time.
 */
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Controllers.Firmware
{
    public class StatusMonitorFactory : IStatusMonitorFactory
    {
        private readonly IDispatcher dispatcher;

        public StatusMonitorFactory(IDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public IStatusMonitor Create(NetworkConfiguration config)
        {
            return new StatusMonitor(dispatcher, config, new WebServiceFactory());
        }
    }
}
