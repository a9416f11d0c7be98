/*
 * Event data holding the list of network configurations retrieved as assigned.
 */
using SELVEVIK.Models;
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Network
{
    public class AssignedNetworkConfigurationsRetrievedEventArgs : EventArgs
    {
        public List<NetworkConfiguration> NetworkConfigurations { get; set; }
    }
}
