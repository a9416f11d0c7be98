/*
 * Event data for one item added to a playlist: the playlist, the added PlaylistItem and its index,
 * all fixed at construction and read-only afterwards.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistItemAddedToPlaylistEventArgs : EventArgs
    {
        public PlaylistItemAddedToPlaylistEventArgs(Playlist playlist, PlaylistItem addedItem, int index)
        {
            Playlist = playlist;
            PlaylistItem = addedItem;
            Index = index;
        }

        public Playlist Playlist { get; private set; }
        public PlaylistItem PlaylistItem { get; private set; }
        public int Index { get; private set; }
    }
}
