/*
 * Event data holding one Playlist, assigned by the constructor and read-only to subscribers
 * afterwards.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Preview
{
    public class StartPlayingPreviewEventArgs : EventArgs
    {
        public Playlist Playlist { get; private set; }

        public StartPlayingPreviewEventArgs(Playlist playlist)
        {
            Playlist = playlist;
        }
    }
}
