using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SELVEVIK.Common;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Media
{
    /// <summary>
    /// Controller that control all the logic and data related to the media. E.g. Inventory, Playlists, Playlisttems, Fadingblocks
    /// </summary>
    public class MediaController : ControllerBase, IMediaController, IMediaControllerData
    {
        #region Constants

        /// <summary>
        /// Limits for a fade in whole seconds. A fade under the minimum is switched off and one
        /// over the maximum is capped, both in
        /// CheckAndUpdateFadingBlockBoundariesWithRespectToDuration. The maximum also caps the
        /// values offered in GetConfigurablesForFadingBlock.
        /// </summary>
        private const double MinimumFadeDurationSeconds = 1;

        private const double MaximumFadeDurationSeconds = 10;

        #endregion

        #region Private fields

        #endregion

        #region Public and protected properties

        /// <summary>
        /// This instance is created once in the constructor. ImportMediaData replaces its lists but
        /// never the object itself.
        /// </summary>
        public MediaData MediaData { get; private set; }

        /// <summary>
        ///     Gets or sets the data controller.
        /// </summary>
        /// <value>
        ///     The data controller.
        /// </value>
        public IDataControllerData DataController { get; set; }
        #endregion

        #region constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="MediaController" /> class.
        /// </summary>
        public MediaController()
        {
            MediaData = new MediaData();
        }
        #endregion

        #region Events

        /// <summary>
        ///     Occurs when [inventory added succeeded succesfully].
        /// </summary>
        public event EventHandler<InventoryItemAddedEventArg> InventoryItemAddedSuccesfully;

        /// <summary>
        ///     Occurs when [inventory item cannot be imported].
        /// </summary>
        public event EventHandler InventoryItemImportFailed;

        /// <summary>
        ///     Occurs when [inventory item removed].
        /// </summary>
        public event EventHandler<InventoryItemRemovedEventArgs> InventoryItemRemoved;

        /// <summary>
        /// Occurs when [inventory item removed is in use by at least one playlist].
        /// </summary>
        public event EventHandler<InventoryItemRemovedIsInUseEventArgs> InventoryItemRemovedIsInUse;

        /// <summary>
        /// Occurs when [inventory item is updated].
        /// </summary>
        public event EventHandler<InventoryItemChangedEventArgs> InventoryItemChanged;

        /// <summary>
        ///     Occurs when [inventory item is tried to be updated but does not have the same duration in frames].
        /// </summary>
        public event EventHandler InventoryItemChangeNotSuccesfullBecauseNoEqualContent;

        /// <summary>
        ///     Occurs when [stop playing inventory item].
        /// </summary>
        public event EventHandler StopPlayingInventoryItem;

        /// <summary>
        ///     Occurs when [playlist created].
        /// </summary>
        public event EventHandler<PlaylistCreatedEventArgs> PlaylistCreated;

        /// <summary>
        ///     Occurs when [playlist removed].
        /// </summary>
        public event EventHandler<PlaylistRemovedEventArgs> PlaylistRemoved;

        /// <summary>
        ///     Occurs when [playlist changed].
        /// </summary>
        public event EventHandler<PlaylistChangedEventArgs> PlaylistChanged;

        /// <summary>
        ///     Occurs when [playlist selection changed].
        /// </summary>
        public event EventHandler<PlaylistSelectionChangedEventArgs> PlaylistSelectionChanged;

        /// <summary>
        ///     Occurs when [playlist item removed].
        /// </summary>
        public event EventHandler<PlaylistItemRemovedEventArgs> PlaylistItemRemoved;

        /// <summary>
        ///     Occurs when [playlist item changed].
        /// </summary>
        public event EventHandler<PlaylistItemChangedEventArgs> PlaylistItemChanged;

        /// <summary>
        ///     Occurs when [playlist item added in playlist].
        /// </summary>
        public event EventHandler<PlaylistItemAddedToPlaylistEventArgs> PlaylistItemAddedToPlaylist;

        /// <summary>
        ///     Occurs when [cumulative duration update].
        /// </summary>
        public event EventHandler<CumulativeDurationUpdateEventArgs> CumulativeDurationUpdate;

        /// <summary>
        ///     Occurs when [playlist item fading block changing].
        /// </summary>
        public event EventHandler<PlaylistItemFadingBlockChangingEventArgs> PlaylistItemFadingBlockChanging;
        #endregion

        #region Methods
        #region Public

        /// <summary>
        ///     Imports the inventory item.
        /// </summary>
        /// <param name="mediaFileLocation">The media file location.</param>
        /// <param name="thumbnail">The thumbnail.</param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void ImportInventoryItem(string mediaFileLocation, System.Windows.Media.Imaging.BitmapSource thumbnail)
        {
            // Every failed import raises the same event, with no detail about the cause.
            if (thumbnail == null)
            {
                RaiseInventoryItemImportFailedEvent(EventArgs.Empty);
                return;
            }

            if (mediaFileLocation == null)
            {
                RaiseInventoryItemImportFailedEvent(EventArgs.Empty);
                return;
            }

            if (!File.Exists(mediaFileLocation))
            {
                RaiseInventoryItemImportFailedEvent(EventArgs.Empty);
                return;
            }

            var inventoryItem = new InventoryItem(mediaFileLocation, thumbnail);
            inventoryItem.UpdateMediaInformation();

            // Duplicates are detected by Location after the media information has been read, so
            // importing the same file twice fails.
            if (null != MediaData.Inventory.Find(i => i.Location == inventoryItem.Location))
            {
                RaiseInventoryItemImportFailedEvent(EventArgs.Empty);
                return;
            }

            MediaData.Inventory.Add(inventoryItem);
            RaiseInventoryAddedSuccesfullyEvent(new InventoryItemAddedEventArg((InventoryItem) inventoryItem.Clone()));
        }

        /// <summary>
        ///     Removes unused Inventory items.
        /// </summary>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void RemoveUnusedInventoryItems()
        {
            // Items are collected first and removed afterwards, because RemoveInventoryItem
            // changes MediaData.Inventory and a foreach over a List fails once the list changes.
            var inventoryItems = new List<InventoryItem>();

            // get all unused inventory items
            foreach (var inventoryItem in MediaData.Inventory)
            {
                var isUsed = false;
                foreach (var playlist in MediaData.Playlists)
                {
                    var item = inventoryItem;
                    // Any playlist item pointing at this item by Id sets the flag. Only items with
                    // no such reference are collected.
                    foreach (var unused in playlist.Items.Where(playlistItem => playlistItem.InventoryItem.Id == item.Id))
                    {
                        isUsed = true;
                    }
                }
                if (!isUsed)
                {
                    inventoryItems.Add(inventoryItem);
                }
            }
            // remove unused inventory items
            foreach (var inventoryItem in inventoryItems)
            {
                RemoveInventoryItem((InventoryItem)inventoryItem.Clone());
            }
        }

        /// <summary>
        ///     Removes the inventory item.
        /// </summary>
        /// <param name="inventoryItem">The inventory item.</param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void RemoveInventoryItem(InventoryItem inventoryItem)
        {
            if (inventoryItem == null)
            {
                return;
            }

            // Collects a copy of each playlist that contains only the items using this inventory
            // item, so the in-use event lists exactly where it is used.
            var inUse = new List<Playlist>();

            foreach (var originalPlaylist in MediaData.Playlists)
            {
                var playlist = (Playlist) originalPlaylist.Clone();
                playlist.Items.Clear(); // clear all items !!!!!!THIS IS IMPORTANT, otherwise it uses the references of the mediadata!

                foreach (var playlistItem in
                    originalPlaylist.Items.Where(playlistItem => playlistItem.InventoryItem.Id == inventoryItem.Id))
                {
                    playlist.Items.Add((PlaylistItem) playlistItem.Clone());
                }
                if (playlist.Items.Count > 0)
                {
                    inUse.Add(playlist);
                }
            }

            // An item that is in use is never removed. The in-use event is raised instead.
            if (inUse.Count > 0)
            {
                RaiseInventoryItemRemovedIsInUseEvent(new InventoryItemRemovedIsInUseEventArgs
                {
                    Playlists = inUse,
                    InventoryItem = (InventoryItem) inventoryItem.Clone()
                });
                return;
            }


            // No event is raised when the item was not in the inventory.
            if (MediaData.Inventory.Remove(inventoryItem))
            {
                RaiseInventoryItemRemovedEvent(new InventoryItemRemovedEventArgs {InventoryItem = (InventoryItem) inventoryItem.Clone()});
            }
        }

        /// <summary>
        /// Updates the inventory item location and all missing.
        /// </summary>
        /// <param name="inventoryItem">The inventory item.</param>
        /// <param name="location">The location.</param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void UpdateInventoryItemLocationAndAllMissing(InventoryItem inventoryItem, string location)
        {
            if (inventoryItem == null)
            {
                return;
            }

            // The chosen item is relinked first. If the directory cannot be read afterwards, that
            // relink stays in place.
            UpdateInventoryItemLocation(inventoryItem, location);

            string directory;

            try
            {
                // Path.GetDirectoryName throws for some invalid paths. In that case only the
                // chosen item has been relinked.
                directory = Path.GetDirectoryName(location);
            }
            catch (Exception)
            {
                return;
            }

            // The directory is null for a root path or a null location.
            if (string.IsNullOrEmpty(directory)) return;

            // Every missing item is tried in the same directory under its own file name. Files
            // that do not exist or are too short are rejected by UpdateInventoryItemLocation. The
            // loop changes items, not the inventory list, so the enumeration stays valid.
            foreach (var missingInventoryItem in MediaData.Inventory.Where(i => !i.IsFound))
            {
                var missingFileName = Path.GetFileName(missingInventoryItem.Location);

                if (string.IsNullOrEmpty(missingFileName)) continue;

                var newLocation = Path.Combine(directory, missingFileName);
                UpdateInventoryItemLocation(missingInventoryItem, newLocation);
            }
        }

        /// <summary>
        ///     Updates the inventory item.
        /// </summary>
        /// <param name="inventoryItem">The inventory item.</param>
        /// <param name="location">The location.</param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void UpdateInventoryItemLocation(InventoryItem inventoryItem, string location)
        {
            if (inventoryItem == null)
            {
                return;
            }

            // File.Exists returns false for null or invalid paths as well, so such a location is
            // ignored without an event.
            if (!File.Exists(location))
            {
                return;
            }

            // update the inventoryitem with the new location
            InventoryItem foundInventoryItem = MediaData.Inventory.Find(i => i.Id == inventoryItem.Id);
            if (foundInventoryItem == null) return;

            // A probe item without a thumbnail reads the new file's duration before the stored
            // item is touched.
            var newInventoryItem = new InventoryItem(location, null);
            newInventoryItem.UpdateMediaInformation();

            // The new file must be at least as long as the largest fade demand of any playlist
            // use. Otherwise the relink is refused and the stored item keeps its old location.
            var minimalDurationTicks = CalculateMinimalDurationTicks(foundInventoryItem);
            if (newInventoryItem.DurationTicks < minimalDurationTicks)
            {
                RaiseInventoryItemUpdateNotSuccesfullBecauseNoEqualContentEvent(EventArgs.Empty);
                return;
            }

            foundInventoryItem.Location = location;
            foundInventoryItem.UpdateMediaInformation();
            foundInventoryItem.UpdateThumbnail();

            RaiseInventoryItemChanged(new InventoryItemChangedEventArgs
            {
                InventoryItem = (InventoryItem) foundInventoryItem.Clone()
            });

            // refresh the thumbnails of playlist items with the same inventory item
            foreach (var playlist in MediaData.Playlists)
            {
                var found = false;
                // find the playlistitems that are changed
                foreach (var item in playlist.Items.Where(playlistItem => playlistItem.InventoryItem.Id == foundInventoryItem.Id))
                {
                    // Playlist items keep their own Location, so it is updated here as well.
                    item.Location = location;
                    found = true;

                    RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs() { PlaylistItem = (PlaylistItem)item.Clone() });
                }
                if (found) // recalculate each moment as the inventory item might have changed duration and leading/trailing cross fades might be incorrect
                {
                    UpdateCumulativeDurations(playlist);
                }
            }
        }

        /// <summary>
        /// Stops the currently playing inventory item.
        /// </summary>
        public void StopInventoryItem()
        {
            RaiseStopPlayingInventoryItemEvent(EventArgs.Empty);
        }

        /// <summary>
        /// Returns the lowest duration in ticks which inventoryitem is allowed to have. The inventoryitem is used by playlistitems in the current project.
        /// The playlistitems might contain fadingblocks where the duration will be too long if the inventoryitem is assigned to the playlistitems.
        /// </summary>
        /// <param name="inventoryItem">The inventory item.</param>
        /// <returns>Lowest duration in ticks which is needed to use inventoryitem in the current project.</returns>
        public double CalculateMinimalDurationTicks(InventoryItem inventoryItem)
        {
            // The result is the largest fade demand over every use of the item in every playlist.
            // It is 0 when the item is null or not used anywhere.
            var result = 0.0;

            if (inventoryItem == null)
            {
                return result;
            }

            foreach (var playlist in MediaData.Playlists)
            {
                foreach (var currentPlaylistItem in playlist.Items.Where(playlistItem => playlistItem.InventoryItem.Id == inventoryItem.Id))
                {
                    var playlistItemIndex = playlist.Items.IndexOf(currentPlaylistItem);

                    double totalLeftCrossFadeDurationTicks = 0.0;
                    double totalRightCrossFadeDurationTicks = 0.0;

                    // check left side
                    if (currentPlaylistItem.FadingBlockLeft.Type != FadeType.CrossFade)
                    {
                        totalLeftCrossFadeDurationTicks = currentPlaylistItem.FadingBlockLeft.DurationTicks * 2;
                    }
                    else if (currentPlaylistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                    {
                        totalLeftCrossFadeDurationTicks = currentPlaylistItem.FadingBlockLeft.DurationTicks;
                    }

                    // A crossfade held by the previous item on the shared edge replaces the value
                    // taken from this item's own left block.
                    if (playlistItemIndex - 1 >= 0 && playlist.Items[playlistItemIndex - 1].FadingBlockRight.Type == FadeType.CrossFade)
                    {
                        totalLeftCrossFadeDurationTicks = playlist.Items[playlistItemIndex - 1].FadingBlockRight.DurationTicks;
                    }

                    // check right side
                    if (currentPlaylistItem.FadingBlockRight.Type != FadeType.CrossFade)
                    {
                        totalRightCrossFadeDurationTicks = currentPlaylistItem.FadingBlockRight.DurationTicks * 2;
                    }
                    else if (currentPlaylistItem.FadingBlockRight.Type == FadeType.CrossFade)
                    {
                        totalRightCrossFadeDurationTicks = currentPlaylistItem.FadingBlockRight.DurationTicks;
                    }

                    // The same replacement applies on the right edge, using the next item's left
                    // crossfade.
                    if (playlistItemIndex + 1 < playlist.Items.Count && playlist.Items[playlistItemIndex + 1].FadingBlockLeft.Type == FadeType.CrossFade)
                    {
                        totalRightCrossFadeDurationTicks = playlist.Items[playlistItemIndex + 1].FadingBlockLeft.DurationTicks;
                    }

                    // get the maximum total crossfade duration from the left and right, compare this to the highest found for other playlistitems with the same inventory item
                    var lowestCrossfadeDurationTicks = Math.Max(totalLeftCrossFadeDurationTicks, totalRightCrossFadeDurationTicks);
                    result = Math.Max(result, lowestCrossfadeDurationTicks);
                }
            }

            return result;
        }

        /// <summary>
        ///     Adds a playlist to the media data.
        /// </summary>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void AddPlaylist()
        {
            var playlist = new Playlist(GetNewId());
            MediaData.Playlists.Add(playlist);

            // The wall offset is stored before the created event and the selection, so
            // SelectPlaylist finds it. DataController must be assigned.
            DataController.UpdateOrAddWallOffset(GetNewWallOffset(playlist));

            RaisePlaylistCreated(new PlaylistCreatedEventArgs((Playlist)playlist.Clone()));

            SelectPlaylist(playlist.Id);
        }


        /// <summary>
        ///     Moves the playlist to the right index.
        /// </summary>
        /// <param name="playlist">The playlist.</param>
        /// <param name="index">The index.</param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void MovePlaylist(Playlist playlist, int index)
        {
            if (playlist == null)
            {
                return;
            }

            // The index is clamped to 0..Count-1, with the upper bound applied first so an empty
            // list ends at 0. Because the playlist is removed before being inserted, Count-1 puts
            // it last.
            if (index >= MediaData.Playlists.Count)
            {
                index = MediaData.Playlists.Count - 1;
            }

            if (index <= -1)
            {
                index = 0;
            }

            Playlist foundPlaylist = MediaData.Playlists.Find(p => p.Id == playlist.Id);

            if (foundPlaylist == null) return;

            MediaData.Playlists.Remove(foundPlaylist);
            MediaData.Playlists.Insert(index, foundPlaylist);
        }

        /// <summary>
        /// Get a new offset for the playlist
        /// </summary>
        /// <returns></returns>
        private WallOffset GetNewWallOffset(Playlist newPlaylist)
        {
            var newWallOffset = new WallOffset {PlaylistId = newPlaylist.Id};
            // Without wall data, only PlaylistId is set.
            if (DataController.WallData != null)
            {
                var wallOffsetCount = DataController.WallOffsetData.WallOffsets.Count;
                if (wallOffsetCount > 0)
                {
                    // A new playlist starts with the same size and offset as the last stored one.
                    // The first playlist fills the whole wall.
                    var lastWallOffset = DataController.WallOffsetData.WallOffsets[wallOffsetCount - 1];
                    newWallOffset.Size = lastWallOffset.Size;
                    newWallOffset.Offset = lastWallOffset.Offset;
                }
                else
                {
                    newWallOffset.Size = new Size(DataController.WallData.Wall.Width, DataController.WallData.Wall.Height);
                }
            }
            return newWallOffset;
        }

        /// <summary>
        ///     Removes the playlist.
        /// </summary>
        /// <param name="playlist">
        ///     The playlist.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void RemovePlaylist(Playlist playlist)
        {
            // playlist must not be null. It is matched by Id.
            Playlist foundPlaylist = MediaData.Playlists.Find(i => i.Id == playlist.Id);

            if (foundPlaylist == null) return;

            int indexOfFoundPlaylist = MediaData.Playlists.FindIndex(p => foundPlaylist.Id == p.Id);

            Playlist playlistSelectedAfterRemoving = null;

            // The next selection is chosen before removal: the playlist after this one, or the one
            // before it when this one is last. Example: removing index 2 of 3 selects index 1, and
            // removing index 0 selects what was index 1.
            if (MediaData.Playlists.Count != 1)
            {
                playlistSelectedAfterRemoving = ((MediaData.Playlists.Count - 1) == indexOfFoundPlaylist)
                    ? MediaData.Playlists[indexOfFoundPlaylist - 1]
                    : MediaData.Playlists[indexOfFoundPlaylist + 1];
            }

            MediaData.Playlists.Remove(foundPlaylist);

            // This runs after the removal, so the removed playlist's wall offset counts as unused.
            DataController.RemoveUnusedWallOffsets();

            // This event carries the stored playlist rather than a clone.
            RaisePlaylistRemoved(new PlaylistRemovedEventArgs(foundPlaylist));

            // Removing the only playlist creates a new one, so at least one playlist always
            // remains.
            if (playlistSelectedAfterRemoving == null)
            {
                AddPlaylist();
                return;
            }

            SelectPlaylist(playlistSelectedAfterRemoving.Id);
        }

        /// <summary>
        ///     Changes the name of the playlist.
        /// </summary>
        /// <param name="playlist">
        ///     New playlist.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void ChangePlaylistName(Playlist playlist)
        {
            Playlist foundPlaylist = MediaData.Playlists.Find(i => i.Id == playlist.Id);

            if (foundPlaylist == null) return;

            foundPlaylist.Name = playlist.Name;

            RaisePlaylistChangedEvent(new PlaylistChangedEventArgs((Playlist)foundPlaylist.Clone()));
        }

        /// <summary>
        ///     Adds the inventory item to playlist.
        /// </summary>
        /// <param name="playlistId">
        ///     The playlist id.
        /// </param>
        /// <param name="inventoryItem">
        ///     The inventory item.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void AddInventoryItemToPlaylist(int playlistId, InventoryItem inventoryItem)
        {
            // A position of -1 appends the item.
            AddInventoryItemToPlaylist(playlistId, inventoryItem, -1);
        }

        /// <summary>
        ///     Adds the inventory item to playlist.
        /// </summary>
        /// <param name="playlistId">
        ///     The playlist id.
        /// </param>
        /// <param name="inventoryItem">
        ///     The inventory item.
        /// </param>
        /// <param name="position">
        ///     The position where the item is added to the playlist.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void AddInventoryItemToPlaylist(int playlistId, InventoryItem inventoryItem, int position)
        {
            if (inventoryItem == null)
            {
                return;
            }

            var playlist = MediaData.Playlists.Find(p => p.Id == playlistId);

            if (playlist == null)
            {
                return;
            }

            // The inventory item is matched by Location, not by Id.
            var foundInventoryItem = MediaData.Inventory.Find(i => i.Location == inventoryItem.Location);

            if (foundInventoryItem == null)
            {
                return;
            }

            var playListItem = new PlaylistItem(foundInventoryItem);
            var insertionIndex = position;
            // Any position outside the list, including -1, appends. Only an insertion runs the
            // fade check.
            if (position < playlist.Items.Count && position >= 0)
            {
                playlist.Items.Insert(position, playListItem);
                CheckFadeblockSanityOverAllPlaylistItems(playlist);
            }
            else
            {
                playlist.Items.Add(playListItem);
                insertionIndex = playlist.Items.Count - 1;
            }

            UpdateCumulativeDurations(playlist);

            RaisePlaylistItemAddedToPlaylist(new PlaylistItemAddedToPlaylistEventArgs((Playlist)playlist.Clone(), (PlaylistItem)playListItem.Clone(), insertionIndex));
        }

        /// <summary>
        /// Actual updation of the cumulative duration of the inventory items in a playlist. Removes Fade Durations and the fade to black will increase the cumulative duration
        /// </summary>
        /// <param name="playlist"></param>
        private void UpdateCumulativeDurations(Playlist playlist)
        {
            // Running end time of each item. Each item adds its duration times RepetitionCount. A
            // crossfade on its left side is taken off before its CumulativeDuration is stored, and
            // a crossfade on its right side after it. So a right crossfade only moves later items
            // forward. Example: a 10 s item with a 2 s right crossfade, followed by an 8 s item,
            // gives cumulative 10 s and then 16 s, with a total of 16 s.
            var currentCumulativeDuration = TimeSpan.Zero;
            foreach (var playlistItem in playlist.Items)
            {
                currentCumulativeDuration += TimeSpan.FromTicks(playlistItem.InventoryItem.Duration.Ticks * playlistItem.RepetitionCount);

                if (playlistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                {
                    currentCumulativeDuration -= TimeSpan.FromSeconds(playlistItem.FadingBlockLeft.Duration.TotalSeconds);
                }
                playlistItem.CumulativeDuration = currentCumulativeDuration;

                if (playlistItem.FadingBlockRight.Type == FadeType.CrossFade)
                {
                    currentCumulativeDuration -= TimeSpan.FromSeconds(playlistItem.FadingBlockRight.Duration.TotalSeconds);
                }
            }

            // The total is the running value after the last item, so a right crossfade on the last
            // item still shortens it.
            playlist.TotalDuration = currentCumulativeDuration;

            RaiseCumulativeDurationUpdateEvent(new CumulativeDurationUpdateEventArgs { Playlist = (Playlist)playlist.Clone() });
        }

        /// <summary>
        ///     Imports the media data.
        /// </summary>
        /// <param name="data">
        ///     The data.
        /// </param>
        [ProjectChanged]
        public void ImportMediaData(MediaData data)
        {
            // The old content is announced as removed while MediaData still holds it, before the
            // lists are replaced.
            RaiseCorrectRemoveEventForEachMediaDataEntry();

            // An empty import gets one playlist with Id 1. It is added to the passed-in data
            // itself and made the selection.
            if (data.Playlists.Count == 0)
            {
                var playlist = new Playlist(1);
                data.Playlists.Add(playlist);
                data.SelectedPlaylist = playlist;
            }

            MediaData.Playlists = data.Playlists != null ? data.Playlists.Clone() : null;

            MediaData.Inventory = data.Inventory != null ? data.Inventory.Clone() : null;

            // The selection is found by its index in data.Playlists and then read from
            // MediaData.Playlists at the same index, so the selected playlist comes from
            // MediaData's own list.
            MediaData.SelectedPlaylist = null;
            if (data.SelectedPlaylist != null)
            {
                var selectedPlaylistIndex = data.Playlists.FindIndex(p => p.Id == data.SelectedPlaylist.Id);
                MediaData.SelectedPlaylist = selectedPlaylistIndex >= 0 ? MediaData.Playlists[selectedPlaylistIndex] : null;
            }
                

            // Each playlist item is re-pointed, comparing with ==, at the matching object in the
            // new inventory.
            foreach (var playlistItem in MediaData.Playlists.SelectMany(playlist => playlist.Items))
            {
                playlistItem.InventoryItem = MediaData.Inventory.Find(i => i == playlistItem.InventoryItem);
            }

            // Items too short for the fades that use them are flagged before the views are told
            // about them.
            foreach (var inventoryItem in MediaData.Inventory)
            {
                var minimalDurationTicks = CalculateMinimalDurationTicks(inventoryItem);
                if (inventoryItem.DurationTicks < minimalDurationTicks)
                {
                    inventoryItem.SetIncorrectDuration();
                }
            }
            
            // Durations are worked out before the created events, so the playlists arrive with
            // their totals.
            foreach (var playlist in MediaData.Playlists)
            {
                UpdateCumulativeDurations(playlist);
            }

            RaiseCorrectEventForEachNewMediaDataEntry();

            // This uses the selection variant without the Memento attribute. With no stored
            // selection, the first playlist is chosen.
            if (MediaData.Playlists.Count > 0)
            {
                var selectedPlaylist = MediaData.SelectedPlaylist == null ? data.Playlists[0].Id : MediaData.SelectedPlaylist.Id;
                SelectPlaylistWithoutMemento(selectedPlaylist);
            }
        }


        /// <summary>
        ///     Selects the playlist.
        /// </summary>
        /// <param name="playListId">
        ///     The play list id.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void SelectPlaylist(int playListId)
        {
            SelectPlaylistWithoutMemento(playListId);
        }

        private void SelectPlaylistWithoutMemento(int playListId)
        {
            Playlist foundPlaylist = MediaData.Playlists.Find(p => p.Id == playListId);
            if (foundPlaylist == null) return;

            // A playlist without a stored wall offset gets one here, so the selection event always
            // carries an offset.
            var wallOffset = DataController.WallOffsetData.WallOffsets.Find(w => w.PlaylistId == foundPlaylist.Id);
            if (wallOffset == null)
            {
                wallOffset = GetNewWallOffset(foundPlaylist);
                DataController.UpdateOrAddWallOffset(wallOffset);
            }

            MediaData.SelectedPlaylist = foundPlaylist;
            RaisePlaylistSelectionChangedEvent(new PlaylistSelectionChangedEventArgs
            {
                Playlist = (Playlist)foundPlaylist.Clone(),
                WallOffset = (WallOffset)wallOffset.Clone()
            });

            DataController.PreviewNewSelection();
        }

        /// <summary>
        ///     Updates the inventory items in the project if they have been updated on hard drives.Should be called every time
        ///     there is a file change.
        /// </summary>
        public void UpdateMediaInformation()
        {
            var changedInventoryItems = new List<InventoryItem>();
            var playlistItemsWithChangedInventoryItems = new List<PlaylistItem>();
            var playlistsWithChangedPlaylistItems = new List<Playlist>();
            foreach (var inventoryItem in MediaData.Inventory)
            {
                // A snapshot is taken before the refresh to detect a change of IsFound or
                // CanDecode. A change in duration alone raises no event here.
                var clone = (InventoryItem) inventoryItem.Clone();
                inventoryItem.UpdateMediaInformation(); // this might downgrade the canDecodedVideo and Audio booleans.
                var minimalDurationTicks = CalculateMinimalDurationTicks(inventoryItem);
                if (inventoryItem.DurationTicks < minimalDurationTicks)
                {
                    inventoryItem.SetIncorrectDuration();
                }

                if (clone.IsFound != inventoryItem.IsFound || clone.CanDecode != inventoryItem.CanDecode)
                {
                    changedInventoryItems.Add((InventoryItem) inventoryItem.Clone());
                }
            }

            foreach (var playlist in MediaData.Playlists)
            {
                var playlistHasChangedPlaylistItems = false;
                foreach (var playlistItem in playlist.Items)
                {
                    {
                        if (changedInventoryItems.Exists(inventoryItem => inventoryItem.Id == playlistItem.InventoryItem.Id))
                        {
                            playlistHasChangedPlaylistItems = true;
                            playlistItemsWithChangedInventoryItems.Add((PlaylistItem) playlistItem.Clone());
                        }
                    }
                }

                if (playlistHasChangedPlaylistItems)
                {
                    playlistsWithChangedPlaylistItems.Add(playlist);
                }
            }

            // Events are raised only after every item has been refreshed and checked, in this
            // order: inventory items, playlist items, then durations.
            foreach (var inventoryItem in changedInventoryItems)
            {
                RaiseInventoryItemChanged(new InventoryItemChangedEventArgs
                {
                    InventoryItem = inventoryItem
                });
            }

            foreach (var playlistItem in playlistItemsWithChangedInventoryItems)
            {
                RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs
                {
                    PlaylistItem = playlistItem
                });
            }

            foreach (var playlist in playlistsWithChangedPlaylistItems)
            {
                UpdateCumulativeDurations(playlist);
            }
        }

        /// <summary>
        ///     Removes the playlist item.
        /// </summary>
        /// <param name="playlistItem">
        ///     The playlist item.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void RemovePlaylistItem(PlaylistItem playlistItem)
        {
            if (playlistItem == null)
            {
                return;
            }

            // Every playlist is searched by Id, and the search stops after the first match.
            foreach (var playlist in MediaData.Playlists)
            {
                var foundIndex = playlist.Items.FindIndex(p => p.Id == playlistItem.Id);

                if (foundIndex == -1)
                {
                    continue;
                }

                var foundPlaylistItem = playlist.Items[foundIndex];
                playlist.Items.Remove(foundPlaylistItem);
                CheckFadeblockSanityOverAllPlaylistItems(playlist);
                RaisePlaylistItemRemoved(new PlaylistItemRemovedEventArgs((PlaylistItem)foundPlaylistItem.Clone()));
                UpdateCumulativeDurations(playlist);
                break;
            }
        }

        /// <summary>
        ///     Updates the playlist item, updates max fade in duration and sets it to 0 if needed for the requested playlistitem
        /// </summary>
        /// <param name="requestedPlaylistItem">The requested playlist item.</param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void UpdatePlaylistItem(PlaylistItem requestedPlaylistItem)
        {
            if (requestedPlaylistItem == null)
            {
                return;
            }

            // Works on a copy, so a change rejected below leaves the stored item untouched.
            var playlistItem = (PlaylistItem) requestedPlaylistItem.Clone();

            // Bounds are applied first, so the doubled durations below already lie within the 1 to
            // 10 s range or are zero.
            CheckAndUpdateFadingBlockBoundariesWithRespectToDuration(playlistItem);

            foreach (var playlist in MediaData.Playlists)
            {
                var index = playlist.Items.FindIndex(p => p.Id == playlistItem.Id);

                if (index != -1)
                {
                    var leftFadeBlock = playlistItem.FadingBlockLeft;
                    var leftFadeDuration = leftFadeBlock.Duration;
                    // A fade takes twice its length from the clip. When that exceeds the clip, the
                    // fade is cut to the whole seconds of half the clip.
                    var leftFadeDurationStillNotSetRightMilliSeconds = leftFadeDuration.TotalMilliseconds*2;

                    var rightFadeBlock = playlistItem.FadingBlockRight;
                    var rightFadeDuration = rightFadeBlock.Duration;
                    var rightFadeDurationStillNotSetRightMilliSeconds = rightFadeDuration.TotalMilliseconds*2;

                    //The item we update
                    var item = playlist.Items[index];
                    //The duration of the inventory of the item we update
                    var inventoryItemDuration = item.InventoryItem.Duration;

                    var inventoryItemDurationMilliseconds = inventoryItemDuration.TotalMilliseconds;
                    
                    //Check if the crossfade override or match the duration of the item itself. If so correct the crossfade to the maximum posibility
                    if (leftFadeDurationStillNotSetRightMilliSeconds > inventoryItemDurationMilliseconds)
                    {
                        // Example: a 7.4 s clip with a 5 s fade gives 10000 ms > 7400 ms, so the
                        // fade becomes Floor(3.7) = 3 s.
                        playlistItem.FadingBlockLeft.Duration = TimeSpan.FromSeconds(Math.Floor(inventoryItemDurationMilliseconds / 2 / 1000));
                    }

                    // A left crossfade is also limited by the previous clip, using the same
                    // half-of-clip rule.
                    if (index - 1 >= 0 && playlistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                    {
                        var previousItemInventoryDuration = playlist.Items[index - 1].InventoryItem.Duration;
                        var previousItemInventoryDurationMilliseconds = previousItemInventoryDuration.TotalMilliseconds;

                        if (leftFadeDurationStillNotSetRightMilliSeconds > previousItemInventoryDurationMilliseconds)
                        {
                            playlistItem.FadingBlockLeft.Duration = TimeSpan.FromSeconds(Math.Floor(previousItemInventoryDurationMilliseconds / 2 / 1000));
                        }
                    }

                    // A fade cut down to zero falls back to None.
                    if (playlistItem.FadingBlockLeft.Duration == TimeSpan.Zero)
                    {
                        playlistItem.FadingBlockLeft.Type = FadeType.None;
                    }

                    if (rightFadeDurationStillNotSetRightMilliSeconds > inventoryItemDurationMilliseconds)
                    {
                        playlistItem.FadingBlockRight.Duration = TimeSpan.FromSeconds(Math.Floor(inventoryItemDurationMilliseconds / 2 / 1000));
                    }

                    if (index + 1 <= playlist.Items.Count - 1 && playlistItem.FadingBlockRight.Type == FadeType.CrossFade)
                    {
                        var nextItemInventoryDuration = playlist.Items[index + 1].InventoryItem.Duration;
                        var nextItemInventoryDurationMilliseconds = nextItemInventoryDuration.TotalMilliseconds;

                        if (rightFadeDurationStillNotSetRightMilliSeconds > nextItemInventoryDurationMilliseconds)
                        {
                            playlistItem.FadingBlockRight.Duration = TimeSpan.FromSeconds(Math.Floor(nextItemInventoryDurationMilliseconds / 2 / 1000));
                        }
                    }

                    // A fade cut down to zero falls back to None.
                    if (playlistItem.FadingBlockRight.Duration == TimeSpan.Zero)
                    {
                        playlistItem.FadingBlockRight.Type = FadeType.None;
                    }

                    // If it is the first item, never change the left size (inner and totals don't change) and notify that the playlist changes
                    if (index == 0 && playlistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                    {
                        // Each rejection from here on re-sends the stored, unchanged item so the
                        // view drops the edit. It then leaves the loop without storing anything.
                        RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                        break;
                    }
                    // Never change into a fade to black on the left side and notify that the playlist changes
                    if (playlistItem.FadingBlockLeft.Type == FadeType.FadeOut)
                    {
                        RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                        break;
                    }

                    // If it is the last item, never change the right size (inner and totals don't change) and notify that the playlist changes
                    if (index == playlist.Items.Count - 1 && playlistItem.FadingBlockRight.Type == FadeType.CrossFade)
                    {
                        RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                        break;
                    }

                    // Never change into a black to fade on the right side and notify that the playlist changes
                    if (playlistItem.FadingBlockRight.Type == FadeType.FadeIn)
                    {
                        RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs {PlaylistItem = (PlaylistItem)item.Clone()});
                        break;
                    }

                    // If there is a left item, and it effects a right crossfade or isn't going to effect any crossfade, check it it's right type exists
                    if (index - 1 >= 0)
                    {
                        // A crossfade on the previous item's right side may only border None
                        // on this side.
                        if (playlist.Items[index - 1].FadingBlockRight.Type == FadeType.CrossFade && playlistItem.FadingBlockLeft.Type != FadeType.None)
                        {
                            RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                            break;
                        }
                        // A left crossfade here needs the previous item's right side to be
                        // None, so an overlap is stored on one side only.
                        if (playlist.Items[index - 1].FadingBlockRight.Type != FadeType.None && playlistItem.FadingBlockLeft.Type == FadeType.CrossFade)
                        {
                            RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                            break;
                        }
                    }

                    // If there is a right item, and it effects a left crossfade or isn't going to effect any crossfade, check it it's left type exists
                    if (index + 1 <= playlist.Items.Count - 1)
                    {
                        // These two checks mirror the previous-item checks, applied to the next
                        // item.
                        if (playlist.Items[index + 1].FadingBlockLeft.Type == FadeType.CrossFade && playlistItem.FadingBlockRight.Type != FadeType.None)
                        {
                            RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                            break;
                        }
                        if (playlist.Items[index + 1].FadingBlockLeft.Type != FadeType.None && playlistItem.FadingBlockRight.Type == FadeType.CrossFade)
                        {
                            RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)item.Clone() });
                            break;
                        }
                    }

                    // Only at this point does the edited copy replace the stored item.
                    playlist.Items[index] = (PlaylistItem)playlistItem.Clone();

                    // The copy is re-pointed, by Id, at the InventoryItem held in the inventory,
                    // so it shares that object with the inventory.
                    playlist.Items[index].InventoryItem = MediaData.Inventory.Find(i => i.Id == playlistItem.InventoryItem.Id);

                    UpdateCumulativeDurations(playlist);

                    RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)playlist.Items[index].Clone() });
                    break;
                }
            }
        }

        /// <summary>
        ///     Checks the and update fading block boundaries with respect to duration.
        /// </summary>
        /// <param name="playlistItem">The playlist item.</param>
        private static void CheckAndUpdateFadingBlockBoundariesWithRespectToDuration(PlaylistItem playlistItem)
        {
            // Under 1 s a fade is switched off, with zero length and type None. Over 10 s it is
            // capped. Example: 0.5 s becomes a 0 s None, and 12 s becomes 10 s.
            if (playlistItem.FadingBlockLeft.Duration < TimeSpan.FromSeconds(MinimumFadeDurationSeconds))
            {
                playlistItem.FadingBlockLeft.Duration = TimeSpan.Zero;
                playlistItem.FadingBlockLeft.Type = FadeType.None;
            }

            if (playlistItem.FadingBlockRight.Duration < TimeSpan.FromSeconds(MinimumFadeDurationSeconds))
            {
                playlistItem.FadingBlockRight.Duration = TimeSpan.Zero;
                playlistItem.FadingBlockRight.Type = FadeType.None;
            }

            if (playlistItem.FadingBlockLeft.Duration > TimeSpan.FromSeconds(MaximumFadeDurationSeconds))
            {
                playlistItem.FadingBlockLeft.Duration = TimeSpan.FromSeconds(MaximumFadeDurationSeconds);
            }

            if (playlistItem.FadingBlockRight.Duration > TimeSpan.FromSeconds(MaximumFadeDurationSeconds))
            {
                playlistItem.FadingBlockRight.Duration = TimeSpan.FromSeconds(MaximumFadeDurationSeconds);
            }
        }

        /// <summary>
        ///     Sets the playlist item at index.
        /// </summary>
        /// <param name="playlistItem">
        ///     The playlist item.
        /// </param>
        /// <param name="position">
        ///     The position.
        /// </param>
        [ProjectChanged(AspectPriority = 2)]
        [Memento(AspectPriority = 1)]
        public void SetPlaylistItemAtIndex(PlaylistItem playlistItem, int position)
        {
            if (playlistItem == null)
            {
                return;
            }

            // Only the selected playlist is used, and it must be set. position is the item's final
            // index after the move.
            if (position < 0 || position >= MediaData.SelectedPlaylist.Items.Count)
            {
                return;
            }

            var oldPosition = MediaData.SelectedPlaylist.Items.FindIndex(p => p.Id == playlistItem.Id);

            if (oldPosition == -1)
            {
                return;
            }

            if (oldPosition == position)
            {
                return;
            }

            var foundPlaylistItem = MediaData.SelectedPlaylist.Items[oldPosition];

            MediaData.SelectedPlaylist.Items.Remove(foundPlaylistItem);
            MediaData.SelectedPlaylist.Items.Insert(position, foundPlaylistItem);
            // Fades are corrected before durations are worked out, since the durations depend on
            // them.
            CheckFadeblockSanityOverAllPlaylistItems(MediaData.SelectedPlaylist);
            UpdateCumulativeDurations(MediaData.SelectedPlaylist);

            //Raise events to keep behaviour equal to for example when a playlist item is removed and immgediatly added again to the list.
            RaisePlaylistItemRemoved(new PlaylistItemRemovedEventArgs((PlaylistItem)foundPlaylistItem.Clone()));
            RaisePlaylistItemAddedToPlaylist(new PlaylistItemAddedToPlaylistEventArgs((Playlist)MediaData.SelectedPlaylist.Clone(), (PlaylistItem)foundPlaylistItem.Clone(), position));
        }

        /// <summary>
        ///     Gets the configurables for fading block.
        /// </summary>
        /// <param name="playlistItem">
        ///     The playlist item.
        /// </param>
        /// <param name="fadeSide">
        ///     The fade side.
        /// </param>
        public void GetConfigurablesForFadingBlock(PlaylistItem playlistItem, FadeSide fadeSide)
        {
            // This method only reports limits and allowed types through
            // PlaylistItemFadingBlockChanging and changes no data. It returns quietly for null or
            // for an item not in the selected playlist, which must be set.
            if (playlistItem == null)
            {
                return;
            }

            var playlistItemIndex = MediaData.SelectedPlaylist.Items.FindIndex(p => p.Id == playlistItem.Id);
            if (playlistItemIndex < 0)
            {
                return;
            }

            // A missing neighbour counts as None. It is the index checks further down that keep
            // the first and last items from being offered a crossfade.
            FadeType leftNeighbourFadeType = FadeType.None;
            FadeType rightNeighbourFadeType = FadeType.None;

            var durationLeftNeighbourInSeconds = 0.0;
            var durationRightNeighbourInSeconds = 0.0;

            if (playlistItemIndex - 1 >= 0)
            {
                leftNeighbourFadeType = MediaData.SelectedPlaylist.Items[playlistItemIndex - 1].FadingBlockRight.Type;
                var durationOfLeftNeighbour = MediaData.SelectedPlaylist.Items[playlistItemIndex - 1].InventoryItem.Duration;
                durationLeftNeighbourInSeconds = durationOfLeftNeighbour.TotalSeconds;
            }

            if (playlistItemIndex + 1 < MediaData.SelectedPlaylist.Items.Count)
            {
                rightNeighbourFadeType = MediaData.SelectedPlaylist.Items[playlistItemIndex + 1].FadingBlockLeft.Type;
                var durationOfRightNeighbour = MediaData.SelectedPlaylist.Items[playlistItemIndex + 1].InventoryItem.Duration;
                durationRightNeighbourInSeconds = durationOfRightNeighbour.TotalSeconds;
            }

            // None is always offered. A clip shorter than 2 s gets only None, with both
            // maximums at 0.
            List<FadeType> allowedFadeTypes = new List<FadeType> { FadeType.None };
            double maximumFadeDuration = 0;
            double maximumCrossFadeDurationInSeconds = 0;
            // first check for the maximum value
            if (playlistItem.InventoryItem.Duration.TotalSeconds >= 2)
            {
                // The maximum is half the clip in whole seconds, so a 9 s clip allows 4 s.
                maximumFadeDuration = Math.Floor(playlistItem.InventoryItem.Duration.TotalSeconds / 2);
                if (fadeSide == FadeSide.Left)
                {
                    // When the left neighbour already holds a crossfade on this edge, only None
                    // is offered.
                    if (leftNeighbourFadeType != FadeType.CrossFade)
                    {
                        allowedFadeTypes.Add(FadeType.FadeIn);
                        if (playlistItemIndex != 0 && leftNeighbourFadeType == FadeType.None && durationLeftNeighbourInSeconds >= 2)
                        {
                            allowedFadeTypes.Add(FadeType.CrossFade);
                            // A crossfade is limited by the shorter of the two clips. Example:
                            // this clip at 9 s and the neighbour at 5 s give Floor(5 / 2) = 2 s.
                            var maximumIngoingFadeDuration = Math.Min(durationLeftNeighbourInSeconds, playlistItem.InventoryItem.Duration.TotalSeconds);
                            maximumCrossFadeDurationInSeconds = (int)Math.Floor((maximumIngoingFadeDuration) / 2);
                        }
                    }
                }
                else
                {
                    if (rightNeighbourFadeType != FadeType.CrossFade)
                    {
                        allowedFadeTypes.Add(FadeType.FadeOut);
                        if (playlistItemIndex != MediaData.SelectedPlaylist.Items.Count - 1 && rightNeighbourFadeType == FadeType.None && durationRightNeighbourInSeconds >= 2)
                        {
                            allowedFadeTypes.Add(FadeType.CrossFade);
                            var maximumIngoingFadeDuration = Math.Min(durationRightNeighbourInSeconds, playlistItem.InventoryItem.Duration.TotalSeconds);
                            maximumCrossFadeDurationInSeconds = (int)Math.Floor((maximumIngoingFadeDuration) / 2);
                        }
                    }
                }
            }

            // Both maximums are capped at 10 s. Without the cap, a 30 s clip would allow 15 s.
            if (maximumFadeDuration > MaximumFadeDurationSeconds)
            {
                maximumFadeDuration = MaximumFadeDurationSeconds;
            }

            if (maximumCrossFadeDurationInSeconds > MaximumFadeDurationSeconds)
            {
                maximumCrossFadeDurationInSeconds = MaximumFadeDurationSeconds;
            }

            RaisePlaylistItemFadingBlockChangingEvent(new PlaylistItemFadingBlockChangingEventArgs
            {
                PlaylistItem = (PlaylistItem)playlistItem.Clone(),
                MaximumFadeDurationInSeconds = (int)maximumFadeDuration,
                AllowedFadeTypes = allowedFadeTypes,
                FadeSide = fadeSide,
                MaximumCrossFadeDurationInSeconds = (int)maximumCrossFadeDurationInSeconds
            });
        }

        /// <summary>
        /// Loops over all playlistitems of a given playlist to check if crossfades between different playlistitems are still correct
        /// </summary>
        /// <param name="playlist">The playlist containing playlistitems to check.</param>
        private void CheckFadeblockSanityOverAllPlaylistItems(Playlist playlist)
        {
            // There is nothing to check in an empty playlist.
            if (playlist.Items.Count == 0)
            {
                return;
            }
            
            // The pairs (null, first) and (last, null) check the outer edges, and a single item
            // gets both checks.
            CheckFadeblockSanity(null, playlist.Items[0]);

            for (int i = 1; i < playlist.Items.Count; i++)
            {
                var playlistItemLeft = playlist.Items[i - 1];
                var playlistItemRight = playlist.Items[i];

                CheckFadeblockSanity(playlistItemLeft, playlistItemRight);
            }

            CheckFadeblockSanity(playlist.Items[playlist.Items.Count - 1], null);
        }
        
        /// <summary>
        /// Checks if left and right playlistitems are still correct with each other if one of the two playlistitems is possibly changed on any side and raises updates for it.
        /// </summary>
        /// <param name="playlistItemLeft">The playlist left item.</param>
        /// <param name="playlistItemRight">The playlist right item.</param>
        private void CheckFadeblockSanity(PlaylistItem playlistItemLeft, PlaylistItem playlistItemRight)
        {
            // both null no need to continue as there is no crossfade
            if (playlistItemLeft == null && playlistItemRight == null)
            {
                return;
            }

            //On which the Fade to black starts
            if (playlistItemLeft == null && (playlistItemRight.FadingBlockLeft.Type != FadeType.FadeIn && playlistItemRight.FadingBlockLeft.Type != FadeType.None))
            {
                // The first item's left side may only be FadeIn or None. Anything else,
                // such as a crossfade with no previous item, is reset to None.
                playlistItemRight.FadingBlockLeft.Type = FadeType.None;
                RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemRight);
            }

            //On which the Fade to black ends
            if (playlistItemRight == null && (playlistItemLeft.FadingBlockRight.Type != FadeType.FadeOut && playlistItemLeft.FadingBlockRight.Type != FadeType.None))
            {
                // The last item's right side may only be FadeOut or None. Anything else is
                // reset to None.
                playlistItemLeft.FadingBlockRight.Type = FadeType.None;
                RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemLeft);
            }

            // at the moment both exists
            if (playlistItemRight != null && playlistItemLeft != null)
            {
                // check if crossfade is still correct
                if (playlistItemLeft.FadingBlockRight.Type == FadeType.CrossFade)
                {
                    // A crossfade on the left item's right side requires None on the partner
                    // side. Otherwise both sides are reset to None.
                    if (playlistItemRight.FadingBlockLeft.Type != FadeType.None)
                    {
                        playlistItemLeft.FadingBlockRight.Type = FadeType.None;
                        playlistItemRight.FadingBlockLeft.Type = FadeType.None;
                        RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemLeft);
                        RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemRight);
                        return;
                    }

                    //cut off the fade in length to not overlap, not to worry about when the user extends the length as the dialog has a check for it.
                    var maximumFadeDurationInSeconds = Math.Floor(Math.Min(playlistItemLeft.InventoryItem.Duration.TotalSeconds, playlistItemRight.InventoryItem.Duration.TotalSeconds) / 2);
                    // Example: clips of 5 s and 9 s allow Floor(2.5) = 2 s, so a 4 s crossfade is
                    // cut to 2 s. If either clip is under 2 s, the limit is 0 and the crossfade
                    // becomes None.
                    if (playlistItemLeft.FadingBlockRight.Duration.TotalSeconds > maximumFadeDurationInSeconds)
                    {
                        playlistItemLeft.FadingBlockRight.Duration = TimeSpan.FromSeconds(maximumFadeDurationInSeconds);
                        if (playlistItemLeft.FadingBlockRight.Duration == TimeSpan.Zero)
                        {
                            playlistItemLeft.FadingBlockRight.Type = FadeType.None;
                        }
                        RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemLeft);
                        return;
                    }
                }
                else if (playlistItemRight.FadingBlockLeft.Type == FadeType.CrossFade)
                {
                    if (playlistItemLeft.FadingBlockRight.Type != FadeType.None)
                    {
                        playlistItemLeft.FadingBlockRight.Type = FadeType.None;
                        playlistItemRight.FadingBlockLeft.Type = FadeType.None;
                        RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemLeft);
                        RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemRight);
                        return;
                    }

                    //cut off the fade in length to not overlap, not to worry about when the user extends the length as the dialog has a check for it.
                    var maximumFadeDurationInSeconds = Math.Floor(Math.Min(playlistItemLeft.InventoryItem.Duration.TotalSeconds, playlistItemRight.InventoryItem.Duration.TotalSeconds) / 2);
                    if (playlistItemRight.FadingBlockLeft.Duration.TotalSeconds > maximumFadeDurationInSeconds)
                    {
                        playlistItemRight.FadingBlockLeft.Duration = TimeSpan.FromSeconds(maximumFadeDurationInSeconds);
                        if (playlistItemRight.FadingBlockLeft.Duration == TimeSpan.Zero)
                        {
                            playlistItemRight.FadingBlockLeft.Type = FadeType.None;
                        }
                        RaisePlaylistItemChangedEventAndClonesPlaylistItem(playlistItemRight);
                    }
                }

            }

        }

        /// <summary>
        /// Raises the playlist item changed event and clones playlist item.
        /// </summary>
        /// <param name="playlistItem">The playlist item.</param>
        private void RaisePlaylistItemChangedEventAndClonesPlaylistItem(PlaylistItem playlistItem)
        {
            RaisePlaylistItemChangedEvent(new PlaylistItemChangedEventArgs { PlaylistItem = (PlaylistItem)playlistItem.Clone() });
        }
        #endregion

        #region Private 

        /// <summary>
        ///     Gets the new id for a new playlist.
        /// </summary>
        /// <returns>An id that should be unique.</returns>
        private int GetNewId()
        {
            // The seed is Count, so the result is above both the number of playlists and every
            // existing Id. Example: Ids {1, 5} give 6, and an empty list gives 1.
            var unique = MediaData.Playlists.Aggregate(MediaData.Playlists.Count, (current, playlist) => Math.Max(playlist.Id, current));
            return unique + 1;
        }

        #region Raising Events

        private void RaiseCorrectRemoveEventForEachMediaDataEntry()
        {
            // These remove events carry the stored objects rather than clones.
            foreach (var inventoryItem in MediaData.Inventory)
            {
                RaiseInventoryItemRemovedEvent(new InventoryItemRemovedEventArgs{InventoryItem = inventoryItem});
            }

            foreach (var playlist in MediaData.Playlists)
            {
                RaisePlaylistRemoved(new PlaylistRemovedEventArgs(playlist));
            }
        }

        private void RaiseCorrectEventForEachNewMediaDataEntry()
        {
            foreach (var inventoryItem in MediaData.Inventory)
            {
                RaiseInventoryAddedSuccesfullyEvent(new InventoryItemAddedEventArg((InventoryItem)inventoryItem.Clone()));
            }

            foreach (var playlist in MediaData.Playlists)
            {
                RaisePlaylistCreated(new PlaylistCreatedEventArgs((Playlist)playlist.Clone()));
            }
        }

        private void RaiseInventoryItemRemovedEvent(InventoryItemRemovedEventArgs e)
        {
            // The delegate is copied before the null check, so an unsubscribe between the check
            // and the call cannot leave a null to invoke.
            var handler = InventoryItemRemoved;
            if (handler != null) handler(this, e);
        }

        private void RaiseInventoryItemChanged(InventoryItemChangedEventArgs e)
        {
            var handler = InventoryItemChanged;
            if (handler != null) handler(this, e);
        }

        private void RaiseInventoryItemImportFailedEvent(EventArgs e)
        {
            var handler = InventoryItemImportFailed;
            if (handler != null) handler(this, e);
        }

        private void RaiseInventoryAddedSuccesfullyEvent(InventoryItemAddedEventArg e)
        {
            var handler = InventoryItemAddedSuccesfully;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistCreated(PlaylistCreatedEventArgs e)
        {
            var handler = PlaylistCreated;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistRemoved(PlaylistRemovedEventArgs e)
        {
            var handler = PlaylistRemoved;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistChangedEvent(PlaylistChangedEventArgs e)
        {
            var handler = PlaylistChanged;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistSelectionChangedEvent(PlaylistSelectionChangedEventArgs e)
        {
            var handler = PlaylistSelectionChanged;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistItemRemoved(PlaylistItemRemovedEventArgs e)
        {
            var handler = PlaylistItemRemoved;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistItemChangedEvent(PlaylistItemChangedEventArgs e)
        {
            var handler = PlaylistItemChanged;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistItemAddedToPlaylist(PlaylistItemAddedToPlaylistEventArgs e)
        {
            var handler = PlaylistItemAddedToPlaylist;
            if (handler != null) handler(this, e);
        }

        private void RaiseCumulativeDurationUpdateEvent(CumulativeDurationUpdateEventArgs e)
        {
            var handler = CumulativeDurationUpdate;
            if (handler != null) handler(this, e);
        }

        private void RaisePlaylistItemFadingBlockChangingEvent(PlaylistItemFadingBlockChangingEventArgs e)
        {
            var handler = PlaylistItemFadingBlockChanging;
            if (handler != null) handler(this, e);
        }

        private void RaiseInventoryItemRemovedIsInUseEvent(InventoryItemRemovedIsInUseEventArgs e)
        {
            var handler = InventoryItemRemovedIsInUse;
            if (handler != null) handler(this, e);
        }

        private void RaiseInventoryItemUpdateNotSuccesfullBecauseNoEqualContentEvent(EventArgs e)
        {
            var handler = InventoryItemChangeNotSuccesfullBecauseNoEqualContent;
            if (handler != null) handler(this, e);
        }

        private void RaiseStopPlayingInventoryItemEvent(EventArgs e)
        {
            var handler = StopPlayingInventoryItem;
            if (handler != null) handler(this, e);
        }

        #endregion
        #endregion
        #region Overrides of ControllerBase

        public override void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
        }

        #endregion
        #endregion
    }
}
