/*
 * Event data pairing the selected playlist with a wall offset, both settable by the raiser.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistSelectionChangedEventArgs : EventArgs
    {
        public Playlist Playlist { get; set; }
        public WallOffset WallOffset { get; set; }
    }
}
