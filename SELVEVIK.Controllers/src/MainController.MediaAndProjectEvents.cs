/*
 * Declares the MainController's public events for media inventory items, playlists and their
 * items, project loading and creation, surface import and packing. Only declarations are shown
 * here; nothing in this file raises them, and each field-like event stays null until a handler is
 * attached.
 */
using System;

using SELVEVIK.Common;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Firmware;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;
using SELVEVIK.Services;

using Microsoft.Win32;

using PostSharp.Aspects;

using IDataController = SELVEVIK.Controllers.Data.IDataController;
using ISurfaceMemento = SELVEVIK.Controllers.Data.ISurfaceMemento;
using IWallController = SELVEVIK.Controllers.Wall.IWallController;

namespace SELVEVIK.Controllers
{
	public partial class MainController : ControllerBase, IWallController, IMediaController, IMediaControllerMemento, IPreviewController, IRenderController, IDataController, INetworkController, IDisposable, ISurfaceMemento, IPlaylistEditorMemento,  IFirmwareUpdateController
	{
		#region Public events

		/// <summary>
		/// Success carries the added item's typed arguments, but import failure uses plain
		/// EventHandler, so failure handlers get no detail about the item.
		/// </summary>
		public event EventHandler<InventoryItemAddedEventArg>		InventoryItemAddedSuccesfully;
		public event EventHandler									InventoryItemImportFailed;
		public event EventHandler<InventoryItemRemovedEventArgs>	InventoryItemRemoved;
		public event EventHandler<InventoryItemRemovedIsInUseEventArgs> InventoryItemRemovedIsInUse;
		public event EventHandler<InventoryItemChangedEventArgs>	InventoryItemChanged;
		/// <summary>
		/// Plain EventHandler, so handlers cannot learn from the arguments which item failed to
		/// change.
		/// </summary>
		public event EventHandler									InventoryItemChangeNotSuccesfullBecauseNoEqualContent;
		
		// The user chooses to stop showing the media item being played. The timeline will return to normal showing the playlist playing.
		public event EventHandler									StopPlayingInventoryItem;
		
		/// <summary>
		/// Playlist-level changes each have their own typed argument class, kept apart from the
		/// per-item events below.
		/// </summary>
		public event EventHandler<PlaylistCreatedEventArgs>			PlaylistCreated;
		public event EventHandler<PlaylistRemovedEventArgs>			PlaylistRemoved;
		public event EventHandler<PlaylistChangedEventArgs>			PlaylistChanged;
		public event EventHandler<PlaylistSelectionChangedEventArgs>PlaylistSelectionChanged;
		
		/// <summary>
		/// Item-level events within a playlist, separate from the whole-playlist events above.
		/// </summary>
		public event EventHandler<PlaylistItemRemovedEventArgs> PlaylistItemRemoved;
		public event EventHandler<PlaylistItemChangedEventArgs> PlaylistItemChanged;
		public event EventHandler<PlaylistItemAddedToPlaylistEventArgs> PlaylistItemAddedToPlaylist;

		public event EventHandler<CumulativeDurationUpdateEventArgs> CumulativeDurationUpdate;

		public event EventHandler<PlaylistItemFadingBlockChangingEventArgs> PlaylistItemFadingBlockChanging;

		/// <summary>
		/// Only the load failure carries typed arguments; ProjectLoading and ProjectLoaded pass
		/// plain EventArgs.
		/// </summary>
		public event EventHandler<LoadingProjectFailedEventArgs>	LoadingProjectFailed;
		public event EventHandler									ProjectLoaded;
		public event EventHandler									ProjectLoading;

		public event EventHandler									ProjectCreating;
		public event EventHandler									ProjectCreated;

		/// <summary>
		/// Same pattern as project loading: typed failure, plain importing and imported events.
		/// </summary>
		public event EventHandler<ImportingSurfaceFailedEventArgs>	ImportingSurfaceFailed;
		public event EventHandler									SurfaceImported;
		public event EventHandler									SurfaceImporting;

		/// <summary>
		/// All three packing events are plain EventHandler, so handlers learn only which stage was
		/// reached.
		/// </summary>
		public event EventHandler                                   StartingPacking;
		public event EventHandler                                   FinishedPacking;
		public event EventHandler                                   CancelledPacking;
		#endregion


	}
}
