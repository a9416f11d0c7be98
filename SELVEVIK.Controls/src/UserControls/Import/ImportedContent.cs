/*
 * Holds the state of one file offered for import as a bindable item: its path and derived name,
 * whether the file exists, decode status, thumbnail, resolution, frame rate and duration. The
 * constructor fixes the path and samples file existence once, and the remaining public setters are
 * left for outside code to fill in as decoding progresses. Every setter returns early on an
 * unchanged value, so notifications fire only on real changes. Some setters also update dependent
 * properties: Path announces Name, ThumbnailSource feeds Thumbnail, and Duration recomputes
 * DurationTotalHours.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SELVEVIK.Controls.UserControls.Import
{
    public class ImportedContent : INotifyPropertyChanged
    {
        private string path;
        private ImageSource thumbnail;
        private BitmapSource thumbnailSource;
        private string framesPerSecond;
        private Size resolution;
        private bool isDecodingSuccessful;
        private bool isFileFound;
        private bool isWaitingForDecode;
        private bool import;
        private TimeSpan duration;
        private int durationTotalHours;
        /// <summary>
        /// Cache for Name; it is rewritten from Path on every read of Name rather than when Path
        /// changes.
        /// </summary>
        private string name;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Path
        {
            get { return this.path; }
            // Private, so only the constructor sets the path and an item stays tied to one file.
            // Name is announced along with Path because Name is computed from it.
            private set
            {
                if (string.Equals(this.path, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.path = value;
                this.OnPropertyChanged("Name");
                this.OnPropertyChanged("Path");
                this.RaisePropertyChangedEvent("Path");
                this.RaisePropertyChangedEvent("Name");
            }
        }

        public ImageSource Thumbnail
        {
            get { return this.thumbnail; }
            private set
            {
                if (this.thumbnail == value)
                {
                    return;
                }

                this.thumbnail = value;
                this.OnPropertyChanged("Thumbnail");
                this.RaisePropertyChangedEvent("Thumbnail");
            }
        }

        public BitmapSource ThumbnailSource
        {
            get
            {
                return this.thumbnailSource;
            }
            set
            {
                if (this.thumbnailSource != value)
                {
                    this.thumbnailSource = value;
                    this.OnPropertyChanged("ThumbnailSource");
                    this.RaisePropertyChangedEvent("ThumbnailSource");

                    // A frozen Freezable is read-only and usable from threads other than the one
                    // that created it, so the bound Thumbnail is a frozen copy of the source.
                    // Assigning null clears ThumbnailSource but leaves the previous Thumbnail in
                    // place.
                    if (this.thumbnailSource != null) this.Thumbnail = this.thumbnailSource.GetAsFrozen() as ImageSource;
                }
            }
        }

        public string FramesPerSecond
        {
            get { return this.framesPerSecond; }
            set
            {
                if (string.Equals(this.framesPerSecond, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.framesPerSecond = value;
                this.OnPropertyChanged("FramesPerSecond");
                this.RaisePropertyChangedEvent("FramesPerSecond");
            }
        }

        public Size Resolution
        {
            get { return this.resolution; }
            set
            {
                if (this.resolution == value)
                {
                    return;
                }

                this.resolution = value;
                this.OnPropertyChanged("Resolution");
                this.RaisePropertyChangedEvent("Resolution");
            }

        }

        public bool IsDecodingSuccessful
        {
            get { return this.isDecodingSuccessful; }
            set
            {
                if (isDecodingSuccessful == value)
                {
                    return;
                }

                this.isDecodingSuccessful = value;
                this.OnPropertyChanged("IsDecodingSuccessful");
                this.RaisePropertyChangedEvent("IsDecodingSuccessful");
            }
        }

        public bool IsFileFound
        {
            get { return this.isFileFound; }
            set
            {
                if (isFileFound == value)
                {
                    return;
                }

                this.isFileFound = value;
                this.OnPropertyChanged("IsFileFound");
                this.RaisePropertyChangedEvent("IsFileFound");
            }
        }

        public bool IsWaitingForDecode
        {
            get { return this.isWaitingForDecode; }
            set
            {
                if (this.isWaitingForDecode == value)
                {
                    return;
                }

                this.isWaitingForDecode = value;

                this.OnPropertyChanged("IsWaitingForDecode");
                this.RaisePropertyChangedEvent("IsWaitingForDecode");
            }
        }

        public bool Import
        {
            get { return this.import; }
            set
            {
                if (import == value)
                {
                    return;
                }

                // True is stored only when decoding has succeeded; otherwise the flag is forced to
                // false. Example: with IsDecodingSuccessful false and Import false, setting true
                // passes the equality check, stores false and still raises Import, so bindings
                // re-read it and see false. The check runs only when Import is set, not when
                // IsDecodingSuccessful later changes.
                this.import = IsDecodingSuccessful ? value : false;
                this.OnPropertyChanged("Import");
                this.RaisePropertyChangedEvent("Import");
            }
        }

        public TimeSpan Duration
        {
            get { return this.duration; }
            set
            {
                if (TimeSpan.Equals(this.duration, value))
                {
                    return;
                }

                this.duration = value;
                this.OnPropertyChanged("Duration");
                this.RaisePropertyChangedEvent("Duration");

                // Whole hours, rounded down: 1 h 59 min gives TotalHours 1.98 and so 1, and 26 h
                // 10 min gives 26 where TimeSpan.Hours would give 2. Going through the property
                // means DurationTotalHours notifies only when the whole-hour value changes.
                this.DurationTotalHours = (int)Math.Floor(duration.TotalHours);
            }
        }

        public int DurationTotalHours
        {
            get { return this.durationTotalHours; }
            set
            {
                if (this.durationTotalHours == value)
                {
                    return;
                }

                this.durationTotalHours = value;
                this.OnPropertyChanged("DurationTotalHours");
                this.RaisePropertyChangedEvent("DurationTotalHours");
            }
        }

        public string Name
        {
            get
            {
                // Recomputed from Path on every read: a path ending in clips\intro.mp4 gives
                // intro. If GetFileNameWithoutExtension throws, as it can on .NET Framework for a
                // path with invalid characters, the text Not found. is returned instead.
                try
                {
                    this.name = System.IO.Path.GetFileNameWithoutExtension(this.Path);
                }
                catch
                {
                    this.name = "Not found.";
                }

                return this.name;
            }
        }

        /// <summary>
        /// Rejects a null or empty path with ArgumentException. IsWaitingForDecode starts true and
        /// the media details start at zero values. No handler can be attached yet, so these
        /// assignments raise no visible notifications.
        /// </summary>
        public ImportedContent(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("The path can not be empty or null.", "filePath");
            }

            this.IsFileFound = System.IO.File.Exists(filePath);
            this.Path = filePath;
            this.IsWaitingForDecode = true;
            this.IsDecodingSuccessful = false;
            this.Resolution = new Size(0, 0);
            this.FramesPerSecond = "0";
            this.Duration = TimeSpan.Zero;
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        private void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Virtual so a derived class can add behaviour on each property change; uses the same
        /// local-copy pattern against concurrent unsubscription.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
