using System;

namespace SELVEVIK.Models
{
    /// <summary>
    /// The settings of the last rendering. An empty LcfFileName means the project was never rendered.
    /// </summary>
    public class RenderSettings : ICloneable
    {
        public RenderSettings()
        {
            FramesPerSecond = 25;
        }

        public string LcfFileName { get; set; }

        public int FramesPerSecond { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as RenderSettings;
            return other != null && other.LcfFileName == LcfFileName && other.FramesPerSecond == FramesPerSecond;
        }

        public override int GetHashCode()
        {
            return ((LcfFileName != null ? LcfFileName.GetHashCode() : 0) * 397) ^ FramesPerSecond;
        }
    }
}
