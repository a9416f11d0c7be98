/*
 * A plain status record for one panel, with no behaviour of its own. It holds the identity from
 * discovery, the mode and playing content, the display size and rotation, versions, capability
 * flags and the network settings.
 */
using System;
using System.Net.NetworkInformation;

namespace SELVEVIK.Services.Discovery
{
    /// <summary>
    /// The status record StatusService builds from a panel's answers.
    /// </summary>
    public class Panel
    {
        public string Address { get; set; }
        public PhysicalAddress Mac { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Mode { get; set; }
        public string PlayingContent { get; set; }
        /// <summary>
        /// This is the WPF Size type, so the project needs the WindowsBase reference.
        /// </summary>
        public System.Windows.Size Dimension { get; set; }
        public int Rotation { get; set; }
        public Version Api { get; set; }
        /// <summary>
        /// This is an enum here but a Version in DiscoverPanel, so whatever fills it must convert
        /// the discovered revision.
        /// </summary>
        public DiscoverPanel.Revisions Revision { get; set; }
        public Version Firmware { get; set; }
        public bool IsOfficial { get; set; }
        public bool HasRemote { get; set; }
        public bool HasFactoryData { get; set; }
        public bool IsIdentifying { get; set; }
        public bool CanStream { get; set; }
        public bool Dhcp { get; set; }
        public string StaticIp { get; set; }
        public string StaticSubnet { get; set; }
        public string StaticGateway { get; set; }
    }
}
