/*
 * Extends the status check event data with the panel details reported after a check: name, role,
 * mode and playing content, its size and rotation, feature flags, firmware and revision versions,
 * and DHCP or static network settings.
 */
namespace SELVEVIK.Controllers.Player
{
    using System;
    using System.Windows;

    public class StatusCheckedEventArgs : StatusCheckEventArgs
    {
        public string Name { get; set; }
        public string Role { get; set; }
        public string Mode { get; set; }
        public string PlayingContent { get; set; }
        /// <summary>
        /// Uses the System.Windows Size type, which holds the width and height as doubles.
        /// </summary>
        public Size Dimension { get; set; }
        public int Rotation { get; set; }
        public bool HasRemote { get; set; }
        public bool HasFactoryData { get; set; }
        public Version Firmware { get; set; }
        public Version Revision { get; set; }
        public bool IsOfficial { get; set; }
        public bool IsIdentifying { get; set; }
        public bool CanStream { get; set; }
        public bool Dhcp { get; set; }
        public string StaticIp { get; set; }
        public string StaticSubnet { get; set; }
        public string StaticGateway { get; set; }
    }
}
