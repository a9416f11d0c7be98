/*
 * Holds the surface's list of network configurations and gives it copying, equality and hashing.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Common;

namespace SELVEVIK.Models
{
    /// <summary>
    /// The network configurations (players) of the surface.
    /// </summary>
    public class NetworkData : ICloneable
    {
        public NetworkData()
        {
            // A new object starts with an empty list rather than null.
            NetworkConfigurations = new List<NetworkConfiguration>();
        }

        public List<NetworkConfiguration> NetworkConfigurations { get; set; }

        public object Clone()
        {
            return new NetworkData { NetworkConfigurations = NetworkConfigurations.Clone() };
        }

        public override bool Equals(object obj)
        {
            var other = obj as NetworkData;
            // False for null or for an object of another type; otherwise the two lists decide.
            return other != null && EnumerableExtensions.SequenceEqual(NetworkConfigurations, other.NetworkConfigurations);
        }

        public override int GetHashCode()
        {
            // Hashes by the list's count only, or zero when the list is null.
            return NetworkConfigurations != null ? NetworkConfigurations.Count : 0;
        }
    }
}
