/*
 * Event data that names the configuration whose command has started sending.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Network
{
    public class StartedSendingNetworkConfigurationCommandEventArgs : EventArgs
    {
        public NetworkConfiguration Configuration { get; set; }
    }
}
