/*
 * Event data pairing a wall panel with its wall data and a list of network configurations; all
 * three start null until set.
 */
using SELVEVIK.Models;
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Wall
{
    public class WallPanelAddedEventArgs : EventArgs
    {
        public WallPanel WallPanel { get; set; }

        public WallData WallData { get; set; }

        public List<NetworkConfiguration> NetworkConfigurations { get; set; }
    }
}
