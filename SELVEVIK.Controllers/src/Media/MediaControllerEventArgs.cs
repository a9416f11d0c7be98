using SELVEVIK.Models;
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Media
{
    /// <summary>
    /// Gets raised when the duration of a single playlist gets updated
    /// </summary>
    public class CumulativeDurationUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// The event carries only the playlist. Handlers read the updated duration from it.
        /// </summary>
        public Playlist Playlist { get; set; }
    }

    /// <summary>
    /// Gets raised when a inventory item changed 
    /// </summary>
    public class InventoryItemChangedEventArgs : EventArgs
    {
        public InventoryItem InventoryItem { get; set; }
    }

    /// <summary>
    /// Gets raised when a inventory item gets removed but still in playlist
    /// </summary>
    public class InventoryItemRemovedIsInUseEventArgs : EventArgs
    {
        /// <summary>
        /// Playlists starts as an empty list, so raisers can add to it without a null check. The
        /// public setter can still replace it.
        /// </summary>
        public InventoryItemRemovedIsInUseEventArgs()
        {
            Playlists = new List<Playlist>();
        }

        public List<Playlist> Playlists { get; set; }
        public InventoryItem InventoryItem { get; set; }
    }



    /// <summary>
    /// Is raised when setting the duration of the plauylist item (indirectly interacting with the fade block)
    /// </summary>
    public class PlaylistItemFadingBlockChangingEventArgs : EventArgs
    {
        public PlaylistItem PlaylistItem { get; set; }
        /// <summary>
        /// Both maximums are whole seconds.
        /// </summary>
        public int MaximumFadeDurationInSeconds { get; set; }
        public int MaximumCrossFadeDurationInSeconds { get; set; }
        /// <summary>
        /// This has no initializer and is null until the raiser sets it.
        /// </summary>
        public List<FadeType> AllowedFadeTypes { get; set; }
        public FadeSide FadeSide { get; set; }
    }
}
