/*
 * Holds a wall and its panels, and gives the pair deep copying and value equality. Clone builds an
 * empty instance and hands it to Update, which puts a clone of the wall in place and appends a
 * clone of each source panel. Equality compares the walls and then the panel lists.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Common;

namespace SELVEVIK.Models
{
    public class WallData : ICloneable
    {
        public List<WallPanel> WallPanels { get; set; }
        public Wall Wall { get; set; }

        public WallData()
        {
            WallPanels = new List<WallPanel>();
            Wall = new Wall();
        }

        public object Clone()
        {
            var wallData = new WallData();
            Update(this, wallData);
            return wallData;
        }

        public static void Update(WallData source, WallData destination)
        {
            // The source Wall must not be null, because Clone is called on it directly.
            destination.Wall = (Wall)source.Wall.Clone();

            // Panels are appended, not replaced, so any panels already in the destination stay.
            // Clone relies on the constructor's empty list.
            foreach (WallPanel wallPanel in source.WallPanels)
            {
                destination.WallPanels.Add((WallPanel)wallPanel.Clone());
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The types must match exactly, so an instance of a derived type never equals a
            // WallData.
            if (obj.GetType() != typeof(WallData)) return false;
            return Equals((WallData)obj);
        }

        public bool Equals(WallData other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals call also handles a null Wall on either side.
            bool equal = Equals(other.Wall, Wall);
            equal &= WallPanels.SequenceEqual(other.WallPanels);
            return equal;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hashes the panel count, not the list reference, so instances equal by Equals give
                // equal hash codes.
                return ((WallPanels != null ? WallPanels.Count : 0) * 397) ^ (Wall != null ? Wall.GetHashCode() : 0);
            }
        }
    }
}
