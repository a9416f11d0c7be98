/*
 * Event data that names the configuration whose command has finished being sent.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Network
{
    public class FinishedSendingNetworkConfigurationCommandEventArgs : EventArgs
    {
        public NetworkConfiguration Configuration { get; set; }
    }
}
