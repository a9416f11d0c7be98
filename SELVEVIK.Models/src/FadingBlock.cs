using System;
using System.Xml.Serialization;

namespace SELVEVIK.Models
{
    /// <summary>
    /// The fade on one side of a playlist item. A new block has no fade.
    /// </summary>
    public class FadingBlock : ICloneable
    {
        public FadeType Type { get; set; }

        [XmlIgnore]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// The serialized form of Duration.
        /// </summary>
        public long DurationTicks
        {
            get { return Duration.Ticks; }
            set { Duration = new TimeSpan(value); }
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as FadingBlock;
            return other != null && other.Type == Type && other.Duration == Duration;
        }

        public override int GetHashCode()
        {
            return ((int)Type * 397) ^ Duration.GetHashCode();
        }
    }
}
