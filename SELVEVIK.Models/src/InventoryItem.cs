using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace SELVEVIK.Models
{
    /// <summary>
    /// One media file of the project inventory. Only Id, Location and DurationTicks are stored in the project
    /// file; the rest is read again from the file by UpdateMediaInformation.
    /// </summary>
    public class InventoryItem : ICloneable
    {
        public InventoryItem()
        {
            Id = Guid.NewGuid().ToString();
        }

        public InventoryItem(string location, BitmapSource thumbnail) : this()
        {
            Location = location;
            Thumbnail = thumbnail;
        }

        public string Id { get; set; }

        public string Location { get; set; }

        public string FileName
        {
            get { return Path.GetFileName(Location); }
        }

        [XmlIgnore]
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// The serialized form of Duration.
        /// </summary>
        public long DurationTicks
        {
            get { return Duration.Ticks; }
            set { Duration = new TimeSpan(value); }
        }

        [XmlIgnore]
        public string FramesPerSecond { get; private set; }

        [XmlIgnore]
        public Size Resolution { get; private set; }

        [XmlIgnore]
        public bool CanDecode { get; private set; }

        [XmlIgnore]
        public bool IsFound { get; private set; }

        [XmlIgnore]
        public BitmapSource Thumbnail { get; private set; }

        /// <summary>
        /// Reads the media information of the file with ffprobe. A missing or unreadable file keeps its last known
        /// duration.
        /// </summary>
        public void UpdateMediaInformation()
        {
            TimeSpan duration = TimeSpan.Zero;
            string framesPerSecond = null;
            Size resolution = Size.Empty;
            IsFound = File.Exists(Location);
            CanDecode = IsFound && FFmpeg.Probe(Location, out duration, out framesPerSecond, out resolution);
            if (CanDecode)
            {
                Duration = duration;
                FramesPerSecond = framesPerSecond;
                Resolution = resolution;
            }
        }

        /// <summary>
        /// Takes a frozen thumbnail from a frame one second into the file (or its middle, when shorter).
        /// </summary>
        public void UpdateThumbnail()
        {
            var position = Math.Min(1.0, Duration.TotalSeconds / 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
            using (var process = FFmpeg.Start("ffmpeg", string.Format("-v error -ss {0} -i \"{1}\" -frames:v 1 -vf scale=160:-2 -f image2pipe -vcodec png -", position, Location)))
            using (var png = new MemoryStream())
            {
                process.StandardOutput.BaseStream.CopyTo(png);
                process.WaitForExit();
                if (png.Length == 0)
                {
                    Thumbnail = null;
                    return;
                }

                png.Position = 0;
                var frame = BitmapFrame.Create(png, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                Thumbnail = frame;
            }
        }

        /// <summary>
        /// Marks the item as too short for the fades that use it.
        /// </summary>
        public void SetIncorrectDuration()
        {
            CanDecode = false;
        }

        public object Clone()
        {
            // Every member is a value, a string or a frozen bitmap, so a member-wise copy is deep enough.
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as InventoryItem);
        }

        public bool Equals(InventoryItem other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.Id == Id && other.Location == Location && other.Duration == Duration && other.CanDecode == CanDecode && other.IsFound == IsFound;
        }

        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : 0;
        }

        public static bool operator ==(InventoryItem left, InventoryItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(InventoryItem left, InventoryItem right)
        {
            return !Equals(left, right);
        }
    }
}
