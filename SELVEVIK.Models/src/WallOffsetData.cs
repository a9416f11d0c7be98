/*
 * Holds the list of wall offsets. Clone wraps the result of WallOffsets.Clone() in a new holder,
 * and equality defers to EnumerableExtensions.SequenceEqual on the two lists.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Common;

namespace SELVEVIK.Models
{
    /// <summary>
    /// The wall offsets of all playlists.
    /// </summary>
    public class WallOffsetData : ICloneable
    {
        public WallOffsetData()
        {
            WallOffsets = new List<WallOffset>();
        }

        public List<WallOffset> WallOffsets { get; set; }

        public object Clone()
        {
            return new WallOffsetData { WallOffsets = WallOffsets.Clone() };
        }

        public override bool Equals(object obj)
        {
            var other = obj as WallOffsetData;
            return other != null && EnumerableExtensions.SequenceEqual(WallOffsets, other.WallOffsets);
        }

        public override int GetHashCode()
        {
            // Uses only the count, so changing the list changes the hash; a null list hashes to 0.
            return WallOffsets != null ? WallOffsets.Count : 0;
        }
    }
}
