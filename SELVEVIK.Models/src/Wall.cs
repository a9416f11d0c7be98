/*
 * Holds the wall size in centimetres, starting from the static defaults, with value equality on
 * width and height so that a wall and its Clone compare equal.
 */
using System;

namespace SELVEVIK.Models
{
    /// <summary>
    /// The virtual wall the panels are placed on, in centimetres.
    /// </summary>
    public class Wall : ICloneable
    {
        /// <summary>
        /// These defaults are static and writable, so changing one affects only walls constructed
        /// afterwards.
        /// </summary>
        public static double DefaultWidth = 1000; // in cm
        public static double DefaultHeight = 500; // in cm

        public Wall()
        {
            Width = DefaultWidth;
            Height = DefaultHeight;
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Wall;
            return other != null && other.Width.Equals(Width) && other.Height.Equals(Height);
        }

        public override int GetHashCode()
        {
            // Built from the same two fields as Equals, so equal walls always get equal hashes.
            return (Width.GetHashCode() * 397) ^ Height.GetHashCode();
        }
    }
}
