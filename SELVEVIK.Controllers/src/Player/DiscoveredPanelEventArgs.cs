/*
 * Event data describing a discovered panel by address, hardware address, name, role and two
 * version values, all settable by whoever raises it.
 */
using System;

namespace SELVEVIK.Controllers.Player
{
    public class DiscoveredPanelEventArgs : EventArgs
    {
        public string Address { get; set; }

        public System.Net.NetworkInformation.PhysicalAddress Mac { get; set; }

        /// <summary>
        /// The panel name.
        /// </summary>
        public string Name { get; set; }

        public string Role { get; set; }

        public Version Api { get; set; }

        public Version Revision { get; set; }
    }
}
