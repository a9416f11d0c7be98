/*
 * Event data for authentication outcomes. The base type holds the network configuration involved,
 * the success variant adds a MAC address, and the failure variant adds a reason.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Player
{
    public class AuthenticationEventArgs : EventArgs
    {
        public NetworkConfiguration NetworkConfiguration { get; set; }
    }

    public class AuthenticatedEventArgs : AuthenticationEventArgs
    {
        public System.Net.NetworkInformation.PhysicalAddress Mac { get; set; }
    }

    public class AuthenticationFailedEventArgs : AuthenticationEventArgs
    {
        public string Reason { get; set; }
    }
}
