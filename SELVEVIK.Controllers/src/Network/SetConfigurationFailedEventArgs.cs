/*
 * Event data for configuration changes: the failure types extend the base with an exception, then
 * add fields for mode, network settings or name.
 */
namespace SELVEVIK.Controllers.Network
{
    using System;
    using SELVEVIK.Models;

    public class SetConfigurationEventArgs : EventArgs
    {
        public NetworkConfiguration NetworkConfiguration { get; set; }
    }
    /// <summary>
    /// Adds the exception to the configuration and serves as the base of the three failure types
    /// below.
    /// </summary>
    public class SetConfigurationFailedEventArgs : SetConfigurationEventArgs
    {
        public Exception Exception { get; set; }
    }

    public class SetModeFailedEventArgs : SetConfigurationFailedEventArgs
    {
        public string Mode { get; set; }
    }

    public class SetNetworkFailedEventArgs : SetConfigurationFailedEventArgs
    {
        public string Address { get; set; }

        public string Gateway { get; set; }

        public string Netmask { get; set; }
    }

    public class SetNameFailedEventArgs : SetConfigurationFailedEventArgs
    {
        public string Name { get; set; }
    }
}
