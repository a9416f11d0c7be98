/*
 * A view model for one playlist: it holds the playlist's id, name, total duration and an
 * observable list of item view models, and it exposes commands for renaming, copy and paste
 * through the clipboard, deleting, and drag-and-drop reordering. The commands do not edit Items
 * themselves. They call MainController.Instance, and the list changes when the controller raises
 * its added, removed or changed events, which the constructor subscribes to and Dispose
 * unsubscribes from. Drop commands first work out a target index, then either add a dropped
 * inventory item there or move a dropped playlist item to it. Renaming works on EditingName, and
 * only an accepted edit reaches the controller.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Models;
using AutoMapper;
using SELVEVIK.Controls.CustomControls;

namespace SELVEVIK.Controls.UserControls.ContentManagement.Playlists
{
    public class PlaylistViewModel : INotifyPropertyChanged, IDisposable
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber removing itself between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IsSelected
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                OnPropertyChanged("IsSelected");
                // Deselecting a playlist also ends edit mode, so an unfinished rename is dropped
                // without being sent to the controller.
                if (!isSelected)
                    IsEditing = false;
            }
        }
        #endregion

        #region Name
        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Holds the text being typed during a rename. Name is left unchanged until the controller
        /// reports the new name through other code.
        /// </summary>
        private string editingName;

        public string EditingName
        {
            get { return editingName; }
            set
            {
                if (string.Equals(editingName, value, StringComparison.Ordinal))
                    return;
                editingName = value;
                OnPropertyChanged("EditingName");
            }
        }

        #endregion

        #region Id

        private int id;

        public int Id
        {
            get { return id; }
            set
            {
                if (id == value)
                    return;
                id = value;
                OnPropertyChanged("Id");
            }
        }
        #endregion

        #region TotalDuration
        private TimeSpan totalDuration;

        public TimeSpan TotalDuration
        {
            get { return totalDuration; }
            set
            {
                if (TimeSpan.Equals(totalDuration, value))
                    return;
                totalDuration = value;
                // TotalDurationHours has no field of its own and is derived from totalDuration, so
                // its change notice is raised here, just before the one for TotalDuration.
                OnPropertyChanged("TotalDurationHours");
                OnPropertyChanged("TotalDuration");
            }
        }

        public int TotalDurationHours
        {
            get
            {
                // Whole hours are rounded down, so 2 h 59 min gives a TotalHours of about 2.98 and
                // shows as 2.
                return (int)Math.Floor(TotalDuration.TotalHours);
            }
        }

        #endregion

        #region IsEditing
        private bool isEditing;

        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
            set
            {
                if (isEditing == value)
                    return;
                isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }
        #endregion
        #region Items

        /// <summary>
        /// The order of this list is the playlist order, and the drop and move commands use its
        /// indices as positions sent to the controller.
        /// </summary>
        private ObservableCollection<PlaylistItemViewModel> items;

        public ObservableCollection<PlaylistItemViewModel> Items
        {
            get { return items; }
            set
            {
                if (items == value)
                    return;
                items = value;
                OnPropertyChanged("Items");
            }
        }
        #endregion
        #region Commands
        #region CopyItem

        private DelegateCommand copyItem;

        public DelegateCommand CopyItem
        {
            get { return copyItem; }
            set
            {
                if (copyItem == value)
                    return;
                copyItem = value;
                OnPropertyChanged("CopyItem");
            }
        }
        #endregion
        #region PasteItem

        private DelegateCommand pasteItem;

        public DelegateCommand PasteItem
        {
            get { return pasteItem; }
            set
            {
                if (pasteItem == value)
                    return;
                pasteItem = value;
                OnPropertyChanged("PasteItem");
            }
        }
        #endregion
        #region DeleteItem

        private DelegateCommand deleteItem;

        public DelegateCommand DeleteItem
        {
            get { return deleteItem; }
            set
            {
                if (deleteItem == value)
                    return;
                deleteItem = value;
                OnPropertyChanged("DeleteItem");
            }
        }

        #endregion
        #region EnableEditing

        private DelegateCommand enableEditing;

        public DelegateCommand EnableEditing
        {
            get { return enableEditing; }
            set
            {
                if (enableEditing == value)
                    return;
                enableEditing = value;
                OnPropertyChanged("EnableEditing");
            }
        }
        #endregion

        #region AcceptEditing

        private DelegateCommand acceptEditing;

        public DelegateCommand AcceptEditing
        {
            get { return acceptEditing; }
            set
            {
                if (acceptEditing == value)
                    return;
                acceptEditing = value;
                OnPropertyChanged("AcceptEditing");
            }
        }
        #endregion

        #region CancelEditing

        private DelegateCommand cancelEditing;

        public DelegateCommand CancelEditing
        {
            get { return cancelEditing; }
            set
            {
                if (cancelEditing == value)
                    return;
                cancelEditing = value;
                OnPropertyChanged("CancelEditing");
            }
        }
        #endregion

        #region DropItem
        private DelegateCommand dropItem;

        public DelegateCommand DropItem
        {
            get { return dropItem; }
            set
            {
                if (dropItem == value)
                    return;
                dropItem = value;
                OnPropertyChanged("DropItem");
            }
        }
        #endregion

        #region OnDropLeftOfItem
        private DelegateCommand onDropLeftOfItem;

        public DelegateCommand OnDropLeftOfItem
        {
            get { return onDropLeftOfItem; }
            set
            {
                if (onDropLeftOfItem == value)
                    return;
                onDropLeftOfItem = value;
                OnPropertyChanged("OnDropLeftOfItem");
            }
        }
        #endregion
        #region OnDropRightOfItem
        private DelegateCommand onDropRightOfItem;

        public DelegateCommand OnDropRightOfItem
        {
            get { return onDropRightOfItem; }
            set
            {
                if (onDropRightOfItem == value)
                    return;
                onDropRightOfItem = value;
                OnPropertyChanged("OnDropRightOfItem");
            }
        }
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// The singleton controller keeps a reference to this instance through the three
        /// subscriptions below, so Dispose must be called to stop the handlers and release the view
        /// model.
        /// </summary>
        public PlaylistViewModel()
        {
            Items = new ObservableCollection<PlaylistItemViewModel>();
            CreateCommands();

            MainController.Instance.PlaylistItemAddedToPlaylist += OnItemAdded;
            MainController.Instance.PlaylistItemRemoved += OnItemRemoved;
            MainController.Instance.PlaylistItemChanged += OnItemChanged;
        }

        private void CreateCommands()
        {
            CopyItem = new DelegateCommand(OnCopyItemExecuted, OnCopyItemCanExecute, true);
            PasteItem = new DelegateCommand(OnPasteItemExecuted, OnPasteItemCanExecute, true);
            DeleteItem = new DelegateCommand(OnDeleteItemExecuted, OnDeleteItemCanExecute, true);
            EnableEditing = new DelegateCommand(OnEnableEditingExecuted, true);
            AcceptEditing = new DelegateCommand(OnAcceptEditingExecuted, true);
            CancelEditing = new DelegateCommand(OnCancelEditingExecuted, true);
            DropItem = new DelegateCommand(OnDropItemExecuted, OnDropItemCanExecute, true);
            OnDropLeftOfItem = new DelegateCommand(OnDropLeftExecuted, OnDropLeftCanExecute, true);
            OnDropRightOfItem = new DelegateCommand(OnDropRightExecuted, OnDropRightCanExecute, true);
        }

        private void OnCancelEditingExecuted(object obj)
        {
            IsEditing = false;
        }

        private void OnAcceptEditingExecuted(object obj)
        {
            // The view model is mapped to a Playlist model, and then the mapped name is replaced
            // with the edited text. The local Name itself is not updated here.
            var playlist = Mapper.Map<Playlist>(this);
            playlist.Name = EditingName;
            MainController.Instance.ChangePlaylistName(playlist);
            IsEditing = false;
        }

        private void OnEnableEditingExecuted(object obj)
        {
            IsEditing = true;
            // The edit box starts with the current name, so cancelling or accepting without typing
            // leaves the name as it was.
            EditingName = Name;
        }

        private bool OnDropItemCanExecute(object obj)
        {
            return CanDropItem(obj);
        }

        private bool OnDropRightCanExecute(object obj)
        {
            return CanDropItemOnItem(obj);
        }

        private bool OnDropLeftCanExecute(object obj)
        {
            return CanDropItemOnItem(obj);
        }

        private void OnDropItemExecuted(object obj)
        {
            DragDropCommandEventArgs dropData = (DragDropCommandEventArgs)obj;
            // A drop on the playlist itself, rather than on an item, appends at the end: with 4
            // items the target index is 4.
            HandleDrop(dropData, Items.Count);
        }

        private void OnDropRightExecuted(object obj)
        {
            DragDropCommandEventArgs dropData = (DragDropCommandEventArgs)obj;
            // A drop on the right half of an item targets the slot after it. For example, dropping
            // right of the item at index 2 gives index 3.
            HandleDrop(dropData, GetPlaylistItemIndex(dropData.Parameter) + 1);
        }

        private void OnDropLeftExecuted(object obj)
        {
            DragDropCommandEventArgs dropData = (DragDropCommandEventArgs)obj;
            HandleDrop(dropData, GetPlaylistItemIndex(dropData.Parameter));
        }

        /// <summary>
        /// Both steps are tried. Each one returns without acting if the drag data lacks its type,
        /// so a single drop either adds an inventory item or moves a playlist item. Marking the WPF
        /// drag event handled stops it from reaching outer drop targets.
        /// </summary>
        private void HandleDrop(DragDropCommandEventArgs dropData, int index)
        {
            AddInventoryItem(dropData, index);
            MovePlaylistItem(dropData, index);
            dropData.DragEventArgs.Handled = true;
        }

        private void AddInventoryItem(DragDropCommandEventArgs dropData, int index)
        {
            InventoryItem inventoryItem = (InventoryItem)dropData.GetData<InventoryItem>();
            if (inventoryItem != null)
            {
                // The index is passed on so the controller inserts at the drop position. The view
                // learns of the insert through OnItemAdded.
                MainController.Instance.AddInventoryItemToPlaylist(Id, inventoryItem, index);
            }
        }


        private void MovePlaylistItem(DragDropCommandEventArgs dropData, int index)
        {
            PlaylistItemViewModel playlistItem = (PlaylistItemViewModel)dropData.GetData<PlaylistItemViewModel>();
            if (playlistItem != null)
            {
                MovePlaylistItem(playlistItem, index);
            }
        }

        /// <summary>
        /// Dropping onto an item also requires the drop target to be a playlist item view model,
        /// because that target's index is what the left and right drops use.
        /// </summary>
        private static bool CanDropItemOnItem(object obj)
        {
            if (!CanDropItem(obj))
                return false;
            DragDropCommandEventArgs dropEventArgs = (DragDropCommandEventArgs)obj;
            return dropEventArgs.Parameter is PlaylistItemViewModel;
        }

        private static bool CanDropItem(object obj)
        {
            DragDropCommandEventArgs dropEventArgs = obj as DragDropCommandEventArgs;
            bool result = (dropEventArgs != null &&
                           (dropEventArgs.GetData<InventoryItem>() != null ||
                            dropEventArgs.GetData<PlaylistItemViewModel>() != null));
            // Answering the can-execute query has a side effect: a positive answer already marks
            // the drag event handled.
            if (result)
                dropEventArgs.DragEventArgs.Handled = true;
            return result;
        }

        private void MovePlaylistItem(PlaylistItemViewModel playlistItem, int indexOfTarget)
        {
            // When the item moves toward the end, removing it from its old slot shifts later items
            // left by one, so the target is lowered. For example, with A, B, C, D, dropping A
            // right of C gives target 3, lowered to 2, which yields B, C, A, D. Dropping D left of
            // B keeps target 1, which yields A, D, B, C.
            int indexOfSource = Items.IndexOf(playlistItem);
            if (indexOfSource < indexOfTarget)
                indexOfTarget--;

            // The controller is given the underlying model item, not the view model.
            MainController.Instance.SetPlaylistItemAtIndex(playlistItem.PlaylistItem, indexOfTarget);
        }

        private int GetPlaylistItemIndex(object e)
        {
            var playlistItem = e as PlaylistItemViewModel;
            return Items.IndexOf(playlistItem);
        }

        private bool OnPasteItemCanExecute(object obj)
        {
            // Paste is enabled only while the clipboard holds data in the custom inventory-item
            // format written by the copy command.
            return Clipboard.ContainsData(InventoryItemClipboardData.DataFormat);
        }

        private void OnPasteItemExecuted(object obj)
        {
            var data = (InventoryItemClipboardData)Clipboard.GetData(InventoryItemClipboardData.DataFormat);
            // This call passes no index, unlike the drop path.
            MainController.Instance.AddInventoryItemToPlaylist(Id, data.ToInventoryItem());
        }

        private bool AreItemsSelected()
        {
            // True when at least one item is selected. Copy and delete share this check.
            return Items.FirstOrDefault(i => i.IsSelected) != null;
        }

        private bool OnDeleteItemCanExecute(object obj)
        {
            return AreItemsSelected();
        }

        private bool OnCopyItemCanExecute(object obj)
        {
            return AreItemsSelected();
        }

        private void OnDeleteItemExecuted(object obj)
        {
            // Only the first selected item is acted on, even when several are selected. Removal is
            // delegated to that item's own command.
            PlaylistItemViewModel selectedItem = Items.FirstOrDefault(i => i.IsSelected);
            if (selectedItem == null)
                return;
            selectedItem.RemovePlaylistItem.Execute(null);
        }

        private void OnCopyItemExecuted(object obj)
        {
            PlaylistItemViewModel selectedItem = Items.FirstOrDefault(i => i.IsSelected);
            if (selectedItem == null)
                return;
            // The clipboard receives the item's inventory item, not the playlist item, so pasting
            // adds a new playlist entry built from the same inventory item.
            var clipboardData = new InventoryItemClipboardData(selectedItem.PlaylistItem.InventoryItem);
            Clipboard.SetData(InventoryItemClipboardData.DataFormat, clipboardData);
        }

        #endregion

        #region Controller event handlers

        private void OnItemAdded(object sender, PlaylistItemAddedToPlaylistEventArgs e)
        {
            // The controller raises these events for every playlist, so each view model keeps only
            // the events whose playlist id matches its own.
            if (e.Playlist.Id != Id)
                return;

            PlaylistItemViewModel item = Mapper.Map<PlaylistItemViewModel>(e.PlaylistItem);
            // The item is inserted at the index the controller reports. All existing items are
            // then deselected, so the new item ends up as the only selected one.
            Items.Insert(e.Index, item);
            foreach (var selectedItem in Items)
                selectedItem.IsSelected = false;
            item.IsSelected = true;
        }

        private void OnItemRemoved(object sender, PlaylistItemRemovedEventArgs e)
        {
            // The event carries the item Id as a string, so the Guid Id is converted before
            // comparing. Items that belong to other playlists won't match and are ignored.
            PlaylistItemViewModel item = Items.FirstOrDefault(i => i.Id.ToString() == e.PlaylistItem.Id);
            if (item == null)
                return;
            // The item is disposed before it is removed, so its own cleanup runs while it is still
            // reachable here.
            item.Dispose();
            Items.Remove(item);
        }

        private void OnItemChanged(object sender, PlaylistItemChangedEventArgs e)
        {
            // Unlike the add handler, this one has no playlist filter. It matches on the item id
            // as text, the same way the remove handler does.
            PlaylistItemViewModel item = Items.FirstOrDefault(i=>i.Id.ToString() == e.PlaylistItem.Id);
            if (item == null)
                return;
            // Mapping into the existing instance updates it in place, so bindings to this item
            // view model stay attached.
            Mapper.Map(e.PlaylistItem, item);
        }

        #endregion
        #region Cleanup

        /// <summary>
        /// This detaches the three handlers attached in the constructor, after which controller
        /// events no longer change Items. Removing a handler that is not attached does nothing, so
        /// calling this again does no harm.
        /// </summary>
        public void Dispose()
        {
            MainController.Instance.PlaylistItemAddedToPlaylist -= OnItemAdded;
            MainController.Instance.PlaylistItemRemoved -= OnItemRemoved;
            MainController.Instance.PlaylistItemChanged -= OnItemChanged;
        }

        #endregion
    }
}
