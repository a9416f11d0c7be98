namespace SELVEVIK.Controls.UserControls.ContentManagement.Playlists
{
    #region Using Directives

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using AutoMapper;

    using Controllers;
    using Controllers.Media;

    using Models;

    using Telerik.Windows.Controls.TabControl;

    #endregion

    /// <summary>
    /// The view model for the <see cref="PlaylistsView"/>.
    /// </summary>
    public class PlaylistsViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Variables

        private PlaylistViewModel selectedPlaylist;

        private DelegateCommand addPlaylist;

        private DelegateCommand removePlaylist;

        private DelegateCommand movePlaylist;

        private ObservableCollection<PlaylistViewModel> playlists;

        private bool isRedoUndoActive;

        #endregion // Variables

        #region Properties

        /// <summary>
        /// Gets or sets the add playlist command.
        /// </summary>
        /// <value>
        /// The add playlist command.
        /// </value>
        public DelegateCommand AddPlaylist
        {
            get
            {
                return this.addPlaylist;
            }

            set
            {
                if (this.addPlaylist == value)
                {
                    return;
                }

                this.addPlaylist = value;
                this.OnPropertyChanged("AddPlaylist");
            }
        }

        /// <summary>
        /// Gets or sets the remove playlist command.
        /// </summary>
        /// <value>
        /// The remove playlist command.
        /// </value>
        public DelegateCommand RemovePlaylist
        {
            get
            {
                return this.removePlaylist;
            }

            set
            {
                if (this.removePlaylist == value)
                {
                    return;
                }

                this.removePlaylist = value;
                this.OnPropertyChanged("RemovePlaylist");
            }
        }

        /// <summary>
        /// Gets or sets the move playlist command.
        /// </summary>
        /// <value>
        /// The move playlist command.
        /// </value>
        public DelegateCommand MovePlaylist
        {
            get
            {
                return this.movePlaylist;
            }

            set
            {
                if (this.movePlaylist == value)
                {
                    return;
                }

                this.movePlaylist = value;
                this.OnPropertyChanged("MovePlaylist");
            }
        }

        /// <summary>
        /// Gets or sets an observable collection of the playlists
        /// </summary>
        /// <value>The playlists.</value>
        public ObservableCollection<PlaylistViewModel> Playlists
        {
            get
            {
                return this.playlists;
            }

            set
            {
                if (this.playlists == value)
                {
                    return;
                }

                this.playlists = value;
                this.OnPropertyChanged("Playlists");
            }
        }

        /// <summary>
        /// Gets or sets the selected playlist
        /// </summary>
        /// <value>The selected playlist.</value>
        public PlaylistViewModel SelectedPlaylist
        {
            get
            {
                return this.selectedPlaylist;
            }

            set
            {
                // The equality check also ends a round trip: if the controller answers
                // SelectPlaylist by raising its selection event for the same playlist, setting it
                // again here raises and sends nothing.
                if (this.selectedPlaylist == value)
                {
                    return;
                }

                this.selectedPlaylist = value;
                this.OnPropertyChanged("SelectedPlaylist");

                // Selections made while undo or redo runs are only shown, not sent back to the
                // controller, and a null selection is never sent.
                if (!this.IsRedoUndoActive && this.selectedPlaylist != null)
                {
                    MainController.Instance.SelectPlaylist(this.selectedPlaylist.Id);   
                }
            }
        }

        /// <summary>
        /// True from an undo or redo Begin event of the playlist editor until the next End event of
        /// either kind.
        /// </summary>
        public bool IsRedoUndoActive
        {
            get
            {
                return this.isRedoUndoActive;
            }

            set
            {
                if (this.isRedoUndoActive == value)
                {
                    return;
                }

                this.isRedoUndoActive = value;
                this.OnPropertyChanged("IsRedoUndoActive");
            }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaylistsViewModel"/> class.
        /// </summary>
        public PlaylistsViewModel()
        {
            // The collection and commands exist before any controller event is subscribed, so no
            // handler can run against a null collection. Through these handlers the controller
            // singleton keeps a reference to this view model until Dispose removes them.
            this.Playlists = new ObservableCollection<PlaylistViewModel>();

            this.CreateCommands();

            MainController.Instance.PlaylistCreated += this.OnPlaylistAdded;
            MainController.Instance.PlaylistRemoved += this.OnPlaylistRemoved;
            MainController.Instance.PlaylistChanged += this.OnPlaylistChanged;
            MainController.Instance.CumulativeDurationUpdate += this.OnPlaylistDurationChanged;
            MainController.Instance.PlaylistSelectionChanged += this.OnSelectedPlaylistChanged;
            MainController.Instance.RedoPlaylistEditorBegin += this.OnUndoRedoActivate;
            MainController.Instance.UndoPlaylistEditorBegin += this.OnUndoRedoActivate;
            MainController.Instance.RedoPlaylistEditorEnd += this.OnUndoRedoDeactivate;
            MainController.Instance.UndoPlaylistEditorEnd += this.OnUndoRedoDeactivate;
        }

        /// <summary>
        /// Handles the UndoRedoDeactivate event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e"><see cref="EventArgs"/> for the event</param>
        private void OnUndoRedoDeactivate(object sender, EventArgs e)
        {
            this.IsRedoUndoActive = false;
        }

        /// <summary>
        /// Handles the UndoRedoActivate event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e"><see cref="EventArgs"/> for the event</param>
        private void OnUndoRedoActivate(object sender, EventArgs e)
        {
            this.IsRedoUndoActive = true;
        }

        /// <summary>
        /// Handles the SelectedPlaylistChanged event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">PlaylistSelectionChangedEventArgs for the event</param>
        private void OnSelectedPlaylistChanged(object sender, PlaylistSelectionChangedEventArgs e)
        {
            // A playlist id not in the collection clears the selection instead, and that null is
            // not forwarded to the controller.
            this.SelectedPlaylist = this.Playlists.FirstOrDefault(p => p.Id == e.Playlist.Id);
        }

        /// <summary>
        /// Creates the commands.
        /// </summary>
        private void CreateCommands()
        {
            // Commands only ask the controller to act; the collection itself changes only when the
            // controller raises the matching event.
            this.AddPlaylist = new DelegateCommand(this.OnAddPlaylistExecuted, true);
            this.RemovePlaylist = new DelegateCommand(this.OnRemovePlaylistExecuted, this.CanRemovePlaylistExecute, true);
            this.MovePlaylist = new DelegateCommand(this.OnMovePlaylistExecuted, true);
        }

        /// <summary>
        /// Handles the AddPlaylist execute event
        /// </summary>
        /// <param name="obj">object that raised the event</param>
        private void OnAddPlaylistExecuted(object obj)
        {
            MainController.Instance.AddPlaylist();
        }

        /// <summary>
        /// Determines whether this instance can remove playlist execute the specified object.
        /// </summary>
        /// <param name="obj">Object that is passed in as the RelayCommand</param>
        /// <returns>
        ///   <c>true</c> if this instance can remove playlist execute the specified object; otherwise, <c>false</c>.
        /// </returns>
        private bool CanRemovePlaylistExecute(object obj)
        {
            // The last remaining playlist cannot be removed: with one playlist, or none, the
            // command is disabled.
            return this.Playlists.Count > 1;
        }

        /// <summary>
        /// Handles the RemovePlaylist execute event
        /// </summary>
        /// <param name="obj">object that raised the event</param>
        private void OnRemovePlaylistExecuted(object obj)
        {
            // The parameter must be the playlist view model; anything else is ignored. Only its id
            // reaches the controller, wrapped in a new Playlist.
            PlaylistViewModel playlist = obj as PlaylistViewModel;
            if (playlist == null)
            {
                return;
            }

            MainController.Instance.RemovePlaylist(new Playlist(playlist.Id));
        }

        /// <summary>
        /// Handles the MovePlaylist execute event
        /// </summary>
        /// <param name="obj">object that raised the event</param>
        private void OnMovePlaylistExecuted(object obj)
        {
            // The parameter is the tab control's reorder event args; the moved playlist is found
            // through the data context of the element that raised it.
            ItemReorderedEventArgs args = obj as ItemReorderedEventArgs;

            if (args == null)
            {
                return;
            }

            // OriginalSource must be a FrameworkElement, since this direct cast throws on anything
            // else.
            PlaylistViewModel playlist = ((FrameworkElement)args.OriginalSource).DataContext as PlaylistViewModel;
            if (playlist == null)
            {
                return;
            }

            // The local collection is not reordered here; NewIndex is only handed to the
            // controller.
            MainController.Instance.MovePlaylist(new Playlist(playlist.Id), args.NewIndex);
        }

        /// <summary>
        /// Handles the PlaylistRemoved event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">PlaylistRemovedEventArgs for the event</param>
        private void OnPlaylistRemoved(object sender, PlaylistRemovedEventArgs e)
        {
            // Removal events for an id not in the collection are ignored.
            var playlistToBeRemoved = this.Playlists.FirstOrDefault(p => p.Id == e.Playlist.Id);

            if (playlistToBeRemoved == null)
            {
                return;
            }

            // Dispose everything in the playlist
            foreach (PlaylistItemViewModel item in playlistToBeRemoved.Items)
            {
                item.Dispose();
            }

            // Items are disposed before their playlist, and the playlist is disposed before it
            // leaves the collection.
            playlistToBeRemoved.Dispose();
            this.Playlists.Remove(playlistToBeRemoved);
        }

        /// <summary>
        /// Handles the PlaylistAdded event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">PlaylistCreatedEventArgs for the event</param>
        private void OnPlaylistAdded(object sender, PlaylistCreatedEventArgs e)
        {
            // Every created playlist is appended at the end; no check is made for an id already
            // present.
            PlaylistViewModel viewModel = Mapper.Map<PlaylistViewModel>(e.Playlist);
            this.Playlists.Add(viewModel);
        }

        /// <summary>
        /// Handles the PlaylistChanged event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">PlaylistChangedEventArgs for the event</param>
        private void OnPlaylistChanged(object sender, PlaylistChangedEventArgs e)
        {
            this.UpdatePlaylistViewModel(e.Playlist);
        }

        /// <summary>
        /// Handles the PlaylistDurationChanged event
        /// </summary>
        /// <param name="sender">object that raised the event</param>
        /// <param name="e">CumulativeDurationUpdateEventArgs for the event</param>
        private void OnPlaylistDurationChanged(object sender, CumulativeDurationUpdateEventArgs e)
        {
            // Only the total duration is copied here, unlike the full mapping done for
            // PlaylistChanged.
            PlaylistViewModel playlist = this.Playlists.FirstOrDefault(p => p.Id == e.Playlist.Id);
            if (playlist == null)
            {
                return;
            }

            playlist.TotalDuration = e.Playlist.TotalDuration;
        }

        /// <summary>
        /// Updates the playlist view model.
        /// </summary>
        /// <param name="playlist">The playlist.</param>
        private void UpdatePlaylistViewModel(Playlist playlist)
        {
            PlaylistViewModel viewModel = this.Playlists.FirstOrDefault(p => p.Id == playlist.Id);
            if (viewModel == null)
            {
                return;
            }

            // Mapping into the existing view model keeps the same instance, so SelectedPlaylist
            // and bindings to it stay valid.
            Mapper.Map(playlist, viewModel);
        }

        #endregion // Constructor

        #region Dispose

        /// <summary>
        /// Unsubscribes from the controller events.
        /// </summary>
        public void Dispose()
        {
            // Every handler added in the constructor must be removed here, or the controller keeps
            // this view model alive and keeps calling into it. Playlists and their items are not
            // disposed here.
            MainController.Instance.PlaylistCreated -= this.OnPlaylistAdded;
            MainController.Instance.PlaylistRemoved -= this.OnPlaylistRemoved;
            MainController.Instance.PlaylistChanged -= this.OnPlaylistChanged;
            MainController.Instance.CumulativeDurationUpdate -= this.OnPlaylistDurationChanged;
            MainController.Instance.PlaylistSelectionChanged -= this.OnSelectedPlaylistChanged;
            MainController.Instance.RedoPlaylistEditorBegin -= this.OnUndoRedoActivate;
            MainController.Instance.UndoPlaylistEditorBegin -= this.OnUndoRedoActivate;
            MainController.Instance.RedoPlaylistEditorEnd -= this.OnUndoRedoDeactivate;
            MainController.Instance.UndoPlaylistEditorEnd -= this.OnUndoRedoDeactivate;
        }

        #endregion // Dispose

        #region Property Changed

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property changes.
        /// </summary>
        /// <param name="propertyName">Name of the property changed.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means an unsubscribe between the check and the call cannot
            // leave it null.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged == null)
            {
                return;
            }

            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
