/*
 * Event data carrying a newly created playlist, fixed at construction and read-only to event
 * handlers.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistCreatedEventArgs : EventArgs
    {
        public PlaylistCreatedEventArgs(Playlist playlist)
        {
            Playlist = playlist;
        }

        public Playlist Playlist { get; private set; }
    }
}
