using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Xml.Serialization;

namespace SELVEVIK.Models
{
    /// <summary>
    /// One player (panel) on the network: where it is reached, and the state it last reported. Only the
    /// configuration (Id, Name, Address, Port, MAC, revision, role, mode) is stored in the surface file; the state is
    /// read again from the panel.
    /// </summary>
    public class NetworkConfiguration : ICloneable
    {
        /// <summary>
        /// The firmware version the program carries; a panel with an older firmware needs an update, and a panel
        /// reporting this version after an update has been updated.
        /// </summary>
        public static Version FirmwareVersionIncluded = new Version(2, 4, 0);

        public NetworkConfiguration()
        {
            Port = 80;
            Dimension = Size.Empty;
            // The status service speaks revision 3 only; discovery may report an older panel.
            Revision = new Version(3, 0, 0);
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public ushort Port { get; set; }
        public Role? Role { get; set; }
        public Mode Mode { get; set; }

        [XmlIgnore]
        public PhysicalAddress Mac { get; set; }

        /// <summary>
        /// The serialized form of Mac.
        /// </summary>
        public string MacAddress
        {
            get { return Mac != null ? Mac.ToString() : null; }
            set { Mac = string.IsNullOrEmpty(value) ? null : PhysicalAddress.Parse(value); }
        }

        [XmlIgnore]
        public Version Revision { get; set; }

        /// <summary>
        /// The serialized form of Revision.
        /// </summary>
        [XmlElement("Revision")]
        public string RevisionText
        {
            get { return Revision != null ? Revision.ToString() : null; }
            set { Revision = string.IsNullOrEmpty(value) ? null : Version.Parse(value); }
        }

        [XmlIgnore] public string ConnectionId { get; set; }
        [XmlIgnore] public bool IsOnline { get; set; }
        [XmlIgnore] public bool IsAuthenticated { get; set; }
        [XmlIgnore] public bool IsCheckingStatus { get; set; }
        [XmlIgnore] public NetworkConfigurationStatus Status { get; set; }
        [XmlIgnore] public bool IsAssigned { get; set; }
        [XmlIgnore] public string WallPanelId { get; set; }
        [XmlIgnore] public Version Firmware { get; set; }
        [XmlIgnore] public bool IsUpdateRequired { get; set; }
        [XmlIgnore] public string PlayingContent { get; set; }
        [XmlIgnore] public Size Dimension { get; set; }
        [XmlIgnore] public int Rotation { get; set; }
        [XmlIgnore] public bool HasRemote { get; set; }
        [XmlIgnore] public bool HasFactoryData { get; set; }
        [XmlIgnore] public bool CanStream { get; set; }
        [XmlIgnore] public bool IsIdentifying { get; set; }
        [XmlIgnore] public bool Dhcp { get; set; }
        [XmlIgnore] public string StaticIp { get; set; }
        [XmlIgnore] public string StaticSubnet { get; set; }
        [XmlIgnore] public string StaticGateway { get; set; }

        public object Clone()
        {
            // Version and PhysicalAddress are immutable, so a member-wise copy is deep enough.
            return MemberwiseClone();
        }

        /// <summary>
        /// Compares what the user configures (id, name, address, port), not the state the panel reports, so status
        /// checks do not count as project changes.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as NetworkConfiguration;
            return other != null && other.Id == Id && other.Name == Name && other.Address == Address && other.Port == Port;
        }

        public override int GetHashCode()
        {
            return Id;
        }
    }
}
