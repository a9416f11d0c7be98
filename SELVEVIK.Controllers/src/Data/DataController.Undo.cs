using System;
using System.ComponentModel.Composition;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
  public partial class DataController : IPlaylistEditorMemento, ISurfaceMemento
  {
    /// <summary>
    /// Gets the Playlist Editor Memento Manager used to create Memento's for Playlist editing.
    /// </summary>
    public IMementoManager<PlaylistEditor> PlaylistEditorMementoManager { get; set; }

    /// <summary>
    /// Occurs when [redo playlist editor begin].
    /// </summary>
    /// <remarks>
    /// Indicates that a redo of the <seealso cref="PlaylistEditor"/> begins.
    /// </remarks>
    public event EventHandler RedoPlaylistEditorBegin;

    /// <summary>
    /// Occurs when [redo playlist editor end].
    /// </summary>
    /// <remarks>
    /// Indicates that a redo of the <seealso cref="PlaylistEditor"/> ends.
    /// </remarks>
    public event EventHandler RedoPlaylistEditorEnd;

    /// <summary>
    /// Occurs when [undo playlist editor begin].
    /// </summary>
    /// <remarks>
    /// Indicates that an undo of the <seealso cref="PlaylistEditor"/> begins.
    /// </remarks>
    public event EventHandler UndoPlaylistEditorBegin;

    /// <summary>
    /// Occurs when [undo playlist editor end].
    /// </summary>
    /// <remarks>
    /// Indicates that an undo of the <seealso cref="PlaylistEditor"/> ends.
    /// </remarks>
    public event EventHandler UndoPlaylistEditorEnd;

    /// <summary>
    /// Creates a <seealso cref="MementoManager{PlaylistEditor}"/> for the <seealso cref="PlaylistEditor"/>.
    /// </summary>
    private void InitializePlaylistEditorMementoManager()
    {
      // This is created in the constructor, before MEF sets the controller properties that receive
      // it.
      PlaylistEditorMementoManager = new MementoManager<PlaylistEditor>();
    }

    /// <summary>
    /// Overrides the <seealso cref="IMementoControllerData.MementoManager"/> if supported by the controller.
    /// </summary>
    /// <param name="controller">The controller.</param>
    private void InitializePlaylistEditorMementoManagerOnController(IMementoControllerData controller)
    {
      // The media and preview controllers share this one manager, so a single undo history covers
      // both playlists and wall offsets. Other controllers are left alone.
      if (controller is IMediaControllerData || controller is IPreviewControllerData)
      {
        controller.MementoManager = PlaylistEditorMementoManager;
      }
    }

    /// <summary>
    /// Creates an inital <seealso cref="IMemento{PlaylistEditor}"/> for the
    /// <seealso cref="PlaylistEditor"/>.
    /// </summary>
    /// <remarks>
    /// Current data is used to create the intial <seealso cref="IMemento{PlaylistEditor}"/>.
    /// </remarks>
    private void CreateNewPlaylistEditorMementoRoot()
    {
      // The root refers to the controllers' current data objects, and all earlier undo and redo
      // states are discarded.
      PlaylistEditorMementoManager.SetRootAndClearHistory(new PlaylistEditor
      {
        MediaData = MediaController.MediaData,
        WallOffsetData = PreviewController.WallOffsetData,
      });
    }
    
    /// <summary>
    /// Redoes the playlist editor.
    /// </summary>
    public void RedoPlaylistEditor()
    {
      RaiseRedoPlaylistEditorBeginEvent(new EventArgs());

      // A null result means there is nothing to redo. The data stays unchanged, but the begin and
      // end events are still raised.
      var playlistEditorMemento = PlaylistEditorMementoManager.Redo();
      if (playlistEditorMemento != null)
      {
        MediaController.ImportMediaData(playlistEditorMemento.MediaData);
        PreviewController.ImportWallOffsetData(playlistEditorMemento.WallOffsetData);
      }

      RaiseRedoPlaylistEditorEndEvent(new EventArgs());
    }
    /// <summary>
    /// Undoes the playlist editor.
    /// </summary>
    public void UndoPlaylistEditor()
    {
      RaiseUndoPlaylistEditorBeginEvent(new EventArgs());

      // A null result means there is nothing to undo. The data stays unchanged, but the begin and
      // end events are still raised.
      var playlistEditorMemento = PlaylistEditorMementoManager.Undo();
      if (playlistEditorMemento != null)
      {
        MediaController.ImportMediaData(playlistEditorMemento.MediaData);
        PreviewController.ImportWallOffsetData(playlistEditorMemento.WallOffsetData);
      }

      RaiseUndoPlaylistEditorEndEvent(new EventArgs());
    }

    /// <summary>
    /// Raises the <see cref="RedoPlaylistEditorBegin"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseRedoPlaylistEditorBeginEvent(EventArgs e)
    {
      EventHandler handler = RedoPlaylistEditorBegin;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="RedoPlaylistEditorEnd"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseRedoPlaylistEditorEndEvent(EventArgs e)
    {
      EventHandler handler = RedoPlaylistEditorEnd;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="UndoPlaylistEditorBegin"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseUndoPlaylistEditorBeginEvent(EventArgs e)
    {
      EventHandler handler = UndoPlaylistEditorBegin;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="UndoPlaylistEditorEnd"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseUndoPlaylistEditorEndEvent(EventArgs e)
    {
      EventHandler handler = UndoPlaylistEditorEnd;
      handler?.Invoke(this, e);
    }
  }
}
