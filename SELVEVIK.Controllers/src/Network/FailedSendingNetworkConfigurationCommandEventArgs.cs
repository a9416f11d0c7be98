/*
 * Event data that pairs the configuration whose command failed with the exception that was raised.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Network
{
    public class FailedSendingNetworkConfigurationCommandEventArgs : EventArgs
    {
        public NetworkConfiguration Configuration { get; set; }
        public Exception Exception { get; set; }
    }
}
