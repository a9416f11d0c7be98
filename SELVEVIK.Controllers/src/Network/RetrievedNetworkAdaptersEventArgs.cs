/*
 * Event data that carries a list of AvailableNetworkAdapter values to the subscribers of an event.
 */
namespace SELVEVIK.Controllers.Network
{
    using System;
    using System.Collections.Generic;

    using SELVEVIK.Models;

    public class RetrievedNetworkAdaptersEventArgs : EventArgs
    {
        public List<AvailableNetworkAdapter> NetworkAdapters { get; set; }
    }
}
