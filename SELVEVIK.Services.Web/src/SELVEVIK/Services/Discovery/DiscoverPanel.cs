using System;
using System.Net.NetworkInformation;

namespace SELVEVIK.Services.Discovery
{
    /// <summary>
    /// A panel as it answers discovery. Revision is a Version, like the event arguments it is mapped onto.
    /// </summary>
    public class DiscoverPanel
    {
        public enum Revisions
        {
            V1 = 1,
            V2 = 2,
            V3 = 3
        }

        public string Address { get; set; }
        public PhysicalAddress Mac { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public Version Api { get; set; }
        public Version Revision { get; set; }
    }
}
