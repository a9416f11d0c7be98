/*
 * Event data carrying a single Playlist, set after construction.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Render
{
    public class EmptyPlaylistRenderingEventArgs : EventArgs
    {
        public Playlist Playlist { get; set; }
    }
}
