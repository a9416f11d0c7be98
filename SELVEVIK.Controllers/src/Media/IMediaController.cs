/*
 * Declares the media contract: importing and removing inventory items, managing playlists and
 * their items, and stopping playback. Commands return void and report results through events. Some
 * events cover specific refusals, such as removing an item that is in use or a change rejected
 * because the content is not equal. Playlists are addressed by int id in some calls and by
 * Playlist object in others.
 */
using System;
using System.Windows.Media.Imaging;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Media
{
    /// <summary>
    /// Extends IDisposable, so whoever creates an instance is responsible for disposing it.
    /// </summary>
    public interface IMediaController : IDisposable
    {
        event EventHandler<InventoryItemAddedEventArg> InventoryItemAddedSuccesfully;

        event EventHandler InventoryItemImportFailed;

        event EventHandler<InventoryItemRemovedEventArgs> InventoryItemRemoved;


        event EventHandler<InventoryItemRemovedIsInUseEventArgs> InventoryItemRemovedIsInUse;

        event EventHandler<InventoryItemChangedEventArgs> InventoryItemChanged;
        event EventHandler InventoryItemChangeNotSuccesfullBecauseNoEqualContent;

        event EventHandler StopPlayingInventoryItem;

        event EventHandler<PlaylistCreatedEventArgs> PlaylistCreated;
        event EventHandler<PlaylistRemovedEventArgs> PlaylistRemoved;
        event EventHandler<PlaylistChangedEventArgs> PlaylistChanged;

        event EventHandler<PlaylistItemRemovedEventArgs> PlaylistItemRemoved;
        event EventHandler<PlaylistItemChangedEventArgs> PlaylistItemChanged;
        event EventHandler<PlaylistItemAddedToPlaylistEventArgs> PlaylistItemAddedToPlaylist;

        event EventHandler<CumulativeDurationUpdateEventArgs> CumulativeDurationUpdate;

        event EventHandler<PlaylistItemFadingBlockChangingEventArgs> PlaylistItemFadingBlockChanging;

        /// <summary>
        /// The caller supplies the thumbnail as a ready BitmapSource together with the file
        /// location.
        /// </summary>
        void ImportInventoryItem(string mediaFileLocation, BitmapSource thumbnail);

        void RemoveInventoryItem(InventoryItem inventoryItem);

        void UpdateInventoryItemLocationAndAllMissing(InventoryItem inventoryItem, string location);

        void StopInventoryItem();

        void AddPlaylist();
        void RemovePlaylist(Playlist playlist);

        void MovePlaylist(Playlist playlist, int index);
        void ChangePlaylistName(Playlist playlist);

        void SelectPlaylist(int playListId);

        void RemovePlaylistItem(PlaylistItem playlistItem);
        void UpdatePlaylistItem(PlaylistItem playlistItem);
        void SetPlaylistItemAtIndex(PlaylistItem playlistItem, int position);
        /// <summary>
        /// The overload without a position leaves placement to the implementation, while the other
        /// names the target index.
        /// </summary>
        void AddInventoryItemToPlaylist(int playlistId, InventoryItem inventoryItem);
        void AddInventoryItemToPlaylist(int playlistId, InventoryItem inventoryItem, int position);

        void GetConfigurablesForFadingBlock(PlaylistItem playlistItem, FadeSide fadeSide);
    }
}
