/*
 * Event data carrying the removed playlist item, supplied to the constructor and not changeable by
 * handlers afterwards.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistItemRemovedEventArgs : EventArgs
    {
        public PlaylistItemRemovedEventArgs(PlaylistItem playlistItem)
        {
            PlaylistItem = playlistItem;
        }

        public PlaylistItem PlaylistItem { get; private set; }
    }
}
