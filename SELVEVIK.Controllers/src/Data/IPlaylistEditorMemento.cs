/*
 * Declares playlist-editor undo and redo, each with Begin and End events that listeners can use to
 * bracket the change.
 */
using System;

namespace SELVEVIK.Controllers.Data
{
    public interface IPlaylistEditorMemento
    {
        event EventHandler RedoPlaylistEditorBegin;
        event EventHandler RedoPlaylistEditorEnd;

        event EventHandler UndoPlaylistEditorBegin;
        event EventHandler UndoPlaylistEditorEnd;

        void RedoPlaylistEditor();

        void UndoPlaylistEditor();
    }
}
