/*
 * Carries an updated wall panel together with wall data for listeners.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Wall
{
    public class WallPanelUpdatedEventArgs : EventArgs
    {
        public WallPanel WallPanel { get; set; }
        
        public WallData WallData { get; set; }
    }
}
