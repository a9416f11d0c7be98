/*
 * Event data carrying the list of network configurations passed to this event's handlers.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network
{
    public class MultipleMastersImportingOnlineSurfaceEventArgs : EventArgs
    {
        public List<NetworkConfiguration> NetworkConfigurations { get; set; }
    }
}
