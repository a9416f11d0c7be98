/*
 * Event data carrying a changed playlist, set only by the constructor and read-only to handlers.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistChangedEventArgs : EventArgs
    {
        public Playlist Playlist { get; private set; }

        public PlaylistChangedEventArgs(Playlist playlist)
        {
            Playlist = playlist;
        }
    }
}
