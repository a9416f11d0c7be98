/*
 * Clipboard payload for wall panels that stores only their ids; ToWallPanel rebuilds the panels
 * with just Id set, so their other properties come back at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Wall
{
    [Serializable]
    public class WallPanelClipboardData
    {
        public const string DataFormat = "WallPanelClipboardData";

        public string[] Ids { get; set; }


        public WallPanelClipboardData(IEnumerable<WallPanel> wallPanel)
        {
            var ids = wallPanel.Select(panel => panel.Id).ToList();
            Ids = ids.ToArray();
        }

        public List<WallPanel> ToWallPanel()
        {
            return Ids.Select(id => new WallPanel {Id = id}).ToList();
        }
    }
}
