using SELVEVIK.Models;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Render
{
    /// <summary>
    ///     An item from the inventory which is broken and its relevant playlists.
    /// </summary>
    public class BrokenInventoryItem
    {
        public InventoryItem InventoryItem { get; set; }
        public List<Playlist> Playlists { get; set; }

        public BrokenInventoryItem()
        {
            // Starts empty, so callers can add playlists without a null check.
            Playlists = new List<Playlist>();
        }
    }
}
