/*
 * Holds one snapshot of playlist state. Clone makes a deep copy through each part's own Clone, and
 * a null part stays null. Equals compares the parts by value, so two snapshots with equal data
 * match.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
    /// <summary>
    /// One undo state of the playlist editor: the media data and the wall offsets.
    /// </summary>
    public class PlaylistEditor : ICloneable
    {
        public MediaData MediaData { get; set; }

        public WallOffsetData WallOffsetData { get; set; }

        public object Clone()
        {
            return new PlaylistEditor
            {
                MediaData = (MediaData)MediaData?.Clone(),
                WallOffsetData = (WallOffsetData)WallOffsetData?.Clone()
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as PlaylistEditor;
            // The static Equals treats two null parts as equal and one null part as unequal.
            return other != null && Equals(MediaData, other.MediaData) && Equals(WallOffsetData, other.WallOffsetData);
        }

        public override int GetHashCode()
        {
            // The same value for every instance, so any two instances that Equals calls equal also
            // hash equal.
            return 0;
        }
    }
}
