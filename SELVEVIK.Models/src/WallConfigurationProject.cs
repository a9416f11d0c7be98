/*
 * Holds a wall configuration: the wall, its panels and its network configurations, with both lists
 * starting empty rather than null.
 */
using System.Collections.Generic;

namespace SELVEVIK.Models
{
    public class WallConfigurationProject
    {
        public WallConfigurationProject()
        {
            WallPanels = new List<WallPanel>();
            NetworkConfigurations = new List<NetworkConfiguration>();
        }

        public List<WallPanel> WallPanels { get; set; }

        public Wall Wall { get; set; }

        public List<NetworkConfiguration> NetworkConfigurations { get; set; }
    }
}
