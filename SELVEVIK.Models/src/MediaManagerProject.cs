/*
 * Holds a saved project's contents: the creating and modifying version strings, inventory,
 * playlists, wall offsets, a wall file name and render settings.
 */
using System.Collections.Generic;

namespace SELVEVIK.Models
{
    public class MediaManagerProject
    {
        public string CreatedWithVersion { get; set; }
        public string ModifiedWithVersion { get; set; }
        public List<InventoryItem> Inventory { get; set; }
        public List<Playlist> Playlists { get; set; }
        public List<WallOffset> WallOffsets { get; set; }
        public string WallFile { get; set; }
        public RenderSettings RenderSettings { get; set; }

        public MediaManagerProject()
        {
            // The constructor leaves no collection, WallFile or RenderSettings null, so a new
            // project can be filled without null checks; only the two version strings start null.
            WallFile = string.Empty;
            Inventory = new List<InventoryItem>();
            Playlists = new List<Playlist>();
            WallOffsets = new List<WallOffset>();
            RenderSettings = new RenderSettings();
        }
    }
}
