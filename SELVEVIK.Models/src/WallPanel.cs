using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

namespace SELVEVIK.Models
{
    /// <summary>
    /// Geometry is kept in two linked forms, centimetres and LED counts, joined by Pitch. Each
    /// setter raises PropertyChanged for every value it alters.
    /// </summary>
    public class WallPanel : ICloneable, INotifyPropertyChanged
    {
        public static double DefaultWidth = 120.0; // in cm
        public static double DefaultHeight = 216.0; // in cm
        public static double DefaultX = 10; // in cm
        public static double DefaultY = 10; // in cm

        public static string DefaultPlayerNamePrefix = "Output";
        /// <summary>
        /// With the defaults, a new panel is 120 / 6 = 20 LEDs wide and 216 / 6 = 36 LEDs high.
        /// </summary>
        public static double DefaultPitch = 6; // cm

        /// <summary>
        /// Sentinel for "no network configuration". Any other id counts as assigned.
        /// </summary>
        public static int UnassignedNetworkConfigurationId = -1;

        /// <summary>
        /// WidthLimit bounds the shorter side and HeightLimit the longer side, as applied in
        /// IsTooLarge.
        /// </summary>
        public static double WidthLimit = 120;
        public static double HeightLimit = 432;


        private string id;
        private double width;
        private double height;
        private double widthInLeds;
        private double heightInLeds;
        private double x;
        private double y;
        private string playerName;
        private double pitch;
        private bool isNetworkConfigurationAssigned;
        private int networkConfigurationId;

        /// <summary>
        /// The WallPanel default constructor
        /// </summary>
        public WallPanel()
        {
            // Note: Update this method when new properties are introduced or new behaviour is required on construction

            Id = Guid.NewGuid().ToString();
            // Pitch must be set before Width and Height, because their setters divide by it. With
            // Pitch still 0, both sizes would be forced to 0.
            Pitch = DefaultPitch;
            Width = DefaultWidth;
            Height = DefaultHeight;
            X = DefaultX;
            Y = DefaultY;
            PlayerName = DefaultPlayerNamePrefix;
            IsNetworkConfigurationAssigned = false;
            // The field starts at 0, so assigning -1 passes the change check and also sets
            // IsNetworkConfigurationAssigned.
            NetworkConfigurationId = UnassignedNetworkConfigurationId;
        }

        /// <summary>
        ///  GUID to uniquely identify the panel.
        /// </summary>
        [XmlIgnore]
        public string Id
        {
            // Not serialized, so a deserialized panel keeps the fresh Guid given by the
            // constructor.
            get { return id; }
            set
            {
                if (value == id)
                    return;
                id = value;
                RaisePropertyChangedEvent("Id");
            }
        }

        /// <summary>
        /// The width of the panel in centimetres.
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                if (value == width)
                    return;
                width = value;
                // With no pitch, the size is forced to 0 along with the LED count.
                if (Pitch == 0)
                {
                    width = 0;
                    widthInLeds = 0;
                }
                else
                {
                    // Rounds down and leaves Width as given. For example, 125 cm at pitch 6 gives
                    // 20 LEDs while Width stays 125.
                    widthInLeds = Math.Floor(width / Pitch);
                }
                RaisePropertyChangedEvent("Width");
                RaisePropertyChangedEvent("WidthInLeds");
                // IsTooLarge depends on Width and Height, so listeners are told to re-read it after
                // either changes.
                RaisePropertyChangedEvent("IsTooLarge");
            }
        }

        /// <summary>
        /// The height of the panel in centimetres.
        /// </summary>
        public double Height
        {
            get { return height; }
            set
            {
                if (value == height)
                    return;
                height = value;
                if (Pitch == 0)
                {
                    height = 0;
                    heightInLeds = 0;
                }
                else
                {
                    heightInLeds = Math.Floor(height / Pitch);
                }
                RaisePropertyChangedEvent("Height");
                RaisePropertyChangedEvent("HeightInLeds");
                RaisePropertyChangedEvent("IsTooLarge");
            }
        }

        /// <summary>
        /// The width of the panel in number of pixels.
        /// </summary>
        [XmlIgnore]
        public double WidthInLeds
        {
            get { return widthInLeds; }
            set
            {
                if (value == widthInLeds)
                    return;
                widthInLeds = value;
                // A count cannot stand without a pitch. It falls back to 0, and the size becomes 0
                // too.
                if (Pitch == 0)
                    widthInLeds = 0;
                // The size follows exactly from the count. For example, 20 LEDs at pitch 6 gives
                // 120 cm.
                width = widthInLeds * Pitch;
                RaisePropertyChangedEvent("WidthInLeds");
                RaisePropertyChangedEvent("Width");
                RaisePropertyChangedEvent("IsTooLarge");
            }
        }

        /// <summary>
        /// The height of the panel in number of pixels.
        /// </summary>
        [XmlIgnore]
        public double HeightInLeds
        {
            get { return heightInLeds; }
            set
            {
                if (value == heightInLeds)
                    return;
                heightInLeds = value;
                if (Pitch == 0)
                    heightInLeds = 0;
                height = heightInLeds * Pitch;
                RaisePropertyChangedEvent("HeightInLeds");
                RaisePropertyChangedEvent("Height");
                RaisePropertyChangedEvent("IsTooLarge");
            }
        }

        /// <summary>
        /// The x position on the virtual wall of the top left corner of the panel.
        /// </summary>
        public double X
        {
            get { return x; }
            set
            {
                if (value == x)
                    return;
                x = value;
                RaisePropertyChangedEvent("X");
            }
        }

        /// <summary>
        /// The y position on the virtual wall of the top left corner of the panel.
        /// </summary>
        public double Y
        {
            get { return y; }
            set
            {
                if (value == y)
                    return;
                y = value;
                RaisePropertyChangedEvent("Y");
            }
        }

        /// <summary>
        /// The user-friendly name to identify the panel.
        /// </summary>
        public string PlayerName
        {
            get { return playerName; }
            set
            {
                if (value == playerName)
                    return;
                playerName = value;
                RaisePropertyChangedEvent("PlayerName");
            }
        }

        /// <summary>
        /// The distance (in cm) between each individual pixel on the panel.
        /// </summary>
        public double Pitch
        {
            get { return pitch; }
            set
            {
                if (value == pitch)
                    return;
                // The size stays and the LED counts follow the new pitch, so a panel loaded or
                // copied with its pitch set after its size still gets the right counts.
                pitch = value;
                if (pitch != 0)
                {
                    widthInLeds = Math.Floor(width / pitch);
                    heightInLeds = Math.Floor(height / pitch);
                }
                RaisePropertyChangedEvent("Pitch");
                RaisePropertyChangedEvent("WidthInLeds");
                RaisePropertyChangedEvent("HeightInLeds");
            }
        }

        /// <summary>
        /// True if the panel's network configuration has been assigned.
        /// </summary>
        [XmlIgnore]
        public bool IsNetworkConfigurationAssigned
        {
            get { return isNetworkConfigurationAssigned; }
            private set
            {
                if (value == isNetworkConfigurationAssigned)
                    return;
                isNetworkConfigurationAssigned = value;
                RaisePropertyChangedEvent("IsNetworkConfigurationAssigned");
            }
        }

        /// <summary>
        /// The Id of the network configuration that this panel is assigned.
        /// </summary>
        public int NetworkConfigurationId
        {
            get { return networkConfigurationId; }
            set
            {
                if (value == networkConfigurationId)
                    return;
                networkConfigurationId = value;
                RaisePropertyChangedEvent("NetworkConfigurationId");
                // Derived from the id, and it has no public setter, so the flag always matches the
                // id.
                IsNetworkConfigurationAssigned = networkConfigurationId != UnassignedNetworkConfigurationId;
            }
        }

        /// <summary>
        /// Returns a clone of the Rectangle represented by this WallPanel instance.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                // The casts truncate toward zero, so 120.7 cm becomes 120.
                return new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
            }
        }

        [XmlIgnore]
        public bool IsTooLarge
        {
            // Orientation does not matter: the shorter side is checked against WidthLimit and the
            // longer against HeightLimit. So 432 x 120 and 120 x 432 both pass.
            get
            {
                if (Width < Height)
                {
                    return (Width > WidthLimit) || (Height > HeightLimit);
                }
                if (Width > Height)
                {
                    return (Height > WidthLimit) || (Width > HeightLimit);
                }
                if (Width == Height)
                {
                    // A square is held to the smaller limit. 120 x 120 passes; 121 x 121 does not.
                    var maxLimit = (WidthLimit < HeightLimit) ? WidthLimit : HeightLimit;
                    return (Width > maxLimit) || (Height > maxLimit);
                }
                // Reached only when a size is NaN, since every comparison is then false.
                return false;
            }
        }
        

        
        /// <summary>
        /// Creates a new WallPanel from the current WallPanel 
        /// </summary>
        /// <returns>The new WallPanel</returns>
        public object Clone()
        {
            WallPanel panel = new WallPanel();
            // Update copies Id as well, so the clone has the same Id and compares equal to the
            // original.
            Update(this, panel);
            return panel;
        }

        /// <summary>
        /// Updates one WallPanel with the values from another
        /// </summary>
        /// <param name="sourcePanel">The WallPanel to get the update values from</param>
        /// <param name="destinationPanel">The WallPanel to be updated</param>
        public static void Update(WallPanel sourcePanel, WallPanel destinationPanel)
        {
            destinationPanel.Id = sourcePanel.Id;
            // Pitch goes first because the Height and Width setters compute LED counts from it.
            destinationPanel.Pitch = sourcePanel.Pitch;
            destinationPanel.Height = sourcePanel.Height;
            destinationPanel.Width = sourcePanel.Width;
            destinationPanel.X = sourcePanel.X;
            destinationPanel.Y = sourcePanel.Y;
            destinationPanel.PlayerName = sourcePanel.PlayerName;
            // Setting the id also updates IsNetworkConfigurationAssigned, so that flag needs no
            // copy.
            destinationPanel.NetworkConfigurationId = sourcePanel.NetworkConfigurationId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires an exact type match, so an instance of a derived class never equals a
            // WallPanel.
            if (obj.GetType() != typeof(WallPanel)) return false;
            return Equals((WallPanel)obj);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #region NonObservableHelperMethods

        public bool Equals(WallPanel other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // LED counts and the assigned flag are left out because they derive from compared
            // fields. Keep this list matching GetHashCode.
            return Equals(other.id, id) && other.width.Equals(width) && other.height.Equals(height) && other.x.Equals(x) && other.y.Equals(y) && Equals(other.playerName, playerName) && other.pitch.Equals(pitch) && Equals(other.networkConfigurationId, networkConfigurationId);
        }

        /// <summary>
        /// Built from mutable fields, so a panel edited while held in a hash-based collection can
        /// no longer be found there.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (id != null ? id.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ width.GetHashCode();
                hashCode = (hashCode * 397) ^ height.GetHashCode();
                hashCode = (hashCode * 397) ^ x.GetHashCode();
                hashCode = (hashCode * 397) ^ y.GetHashCode();
                hashCode = (hashCode * 397) ^ (playerName != null ? playerName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ pitch.GetHashCode();
                hashCode = (hashCode * 397) ^ networkConfigurationId.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(WallPanel left, WallPanel right)
        {
            // object.Equals handles null on either side before calling the virtual Equals.
            return Equals(left, right);
        }

        public static bool operator !=(WallPanel left, WallPanel right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
