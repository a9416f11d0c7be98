/*
 * Holds one snapshot of surface state. Clone copies each part through its own Clone, and a null
 * part stays null. Equals compares the parts by value.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
    /// <summary>
    /// One undo state of the surface configurator: the wall and the network configurations.
    /// </summary>
    public class Surface : ICloneable
    {
        public WallData WallData { get; set; }

        public NetworkData NetworkData { get; set; }

        public object Clone()
        {
            return new Surface
            {
                WallData = (WallData)WallData?.Clone(),
                NetworkData = (NetworkData)NetworkData?.Clone()
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as Surface;
            // The static Equals treats two null parts as equal.
            return other != null && Equals(WallData, other.WallData) && Equals(NetworkData, other.NetworkData);
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
