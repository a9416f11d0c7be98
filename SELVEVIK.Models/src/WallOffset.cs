using System;
using System.Windows;

namespace SELVEVIK.Models
{
    /// <summary>
    /// The visible part of a panel and its shift, both in percent, together with the playlist the
    /// panel shows.
    /// </summary>
    public class WallOffset : ICloneable
    {
        /// <summary>
        /// These shared defaults are public mutable static fields; reassigning them changes what
        /// every later instance starts with.
        /// </summary>
        public static Vector DefaultOffset = new Vector(0, 0);

        /// <summary>
        /// By default 70% of the width and 100% of the height of the panel are visible.
        /// </summary>
        public static Size DefaultSize = new Size(70, 100);

        /// <summary>
        /// Initializes a new instance of the <see cref="WallOffset"/> class.
        /// </summary>
        public WallOffset()
        {
            Size = DefaultSize;
            Offset = DefaultOffset;
        }

        /// <summary>
        /// Gets or sets the size (portion of the panel that is visible in percents: 100% width and 100% height: complete panel).
        /// </summary>
        /// <value>
        /// The size: In percents: 100% width and 100% height: complete panel.
        /// </value>
        public Size Size { get; set; }

        /// <summary>
        /// Gets or sets the horizontal offset.
        /// </summary>
        /// <value>
        /// The horizontal offset: -100% left, 0% nothing, 100% right.
        /// </value>
        public Vector Offset { get; set; }

        /// <summary>
        /// Gets or sets the playlist id that belongs to this wallpanel
        /// </summary>
        /// <value>
        /// The playlist id .
        /// </value>
        public int PlaylistId { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(WallOffset)) return false;
            return Equals((WallOffset)obj);
        }

        public bool Equals(WallOffset other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Size and Vector are value types, so equality compares their components and not
            // references.
            return other.Size.Equals(Size) && other.Offset.Equals(Offset) && other.PlaylistId == PlaylistId;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int result = Size.GetHashCode();
                result = (result * 397) ^ Offset.GetHashCode();
                result = (result * 397) ^ PlaylistId;
                return result;
            }
        }

        public object Clone()
        {
            var wallOffset = new WallOffset();
            Update(this, wallOffset);
            return wallOffset;
        }

        /// <summary>
        /// All three members are value types, so the copy shares no state with the source.
        /// </summary>
        public static void Update(WallOffset sourceWallOffset, WallOffset destinationWallOffset)
        {
            destinationWallOffset.Offset = sourceWallOffset.Offset;
            destinationWallOffset.Size = sourceWallOffset.Size;
            destinationWallOffset.PlaylistId = sourceWallOffset.PlaylistId;
        }
    }
}
