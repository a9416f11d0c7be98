/*
 * Event data carrying a removed playlist, fixed by the constructor and read-only to handlers.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistRemovedEventArgs : EventArgs
    {
        public PlaylistRemovedEventArgs(Playlist playlist)
        {
            Playlist = playlist;
        }

        public Playlist Playlist { get; private set; }
    }
}
