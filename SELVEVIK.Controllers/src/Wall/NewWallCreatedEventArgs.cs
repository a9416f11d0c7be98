using System;

namespace SELVEVIK.Controllers.Wall
{
    /// <summary>
    /// EventArgs for the event fired when a new Wall is created. 
    /// It contains the Wall and its data
    /// </summary>
    public class NewWallCreatedEventArgs : EventArgs
    {
        /// <summary>
        /// Both properties stay null unless whoever raises the event sets them.
        /// </summary>
        public Models.Wall Wall { get; set; }

        public Models.WallData WallData { get; set; }
    }
}
