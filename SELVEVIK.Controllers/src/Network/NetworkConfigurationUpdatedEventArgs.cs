/*
 * Event data that carries a configuration after it has been updated.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Network
{
    public class NetworkConfigurationUpdatedEventArgs : EventArgs
    {
        public NetworkConfiguration NetworkConfiguration { get; set; }
    }
}
