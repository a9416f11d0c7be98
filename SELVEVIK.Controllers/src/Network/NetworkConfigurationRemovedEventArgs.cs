/*
 * Event data for a configuration that has been removed, holding the configuration given at
 * construction.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network
{
    public class NetworkConfigurationRemovedEventArgs : EventArgs
    {
        public NetworkConfiguration NetworkConfiguration { get; private set; }

        /// <summary>
        /// This constructor is the only place that sets the property, so listeners cannot swap in a
        /// different configuration.
        /// </summary>
        public NetworkConfigurationRemovedEventArgs(NetworkConfiguration networkConfiguration)
        {
            NetworkConfiguration = networkConfiguration;
        }
    }
}
