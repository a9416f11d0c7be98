/*
 * Item to start and where to seek; SeekTimeInSeconds is a TimeSpan, not a number of seconds.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Preview
{
    public class StartPlayingPlaylistItemEventArgs : EventArgs
    {
        public PlaylistItem PlaylistItem { get; set; }
        public TimeSpan SeekTimeInSeconds { get; set; }
    }
}
