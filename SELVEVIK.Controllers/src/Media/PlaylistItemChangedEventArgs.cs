/*
 * Event data naming a changed playlist item; whoever raises the event can freely set it.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class PlaylistItemChangedEventArgs : EventArgs
    {
        public PlaylistItem PlaylistItem { get; set; }
    }
}
