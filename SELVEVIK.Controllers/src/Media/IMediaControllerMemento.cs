/*
 * Exposes only undo and redo of the playlist editor, with no events.
 */
namespace SELVEVIK.Controllers.Media
{
    public interface IMediaControllerMemento
    {
        void UndoPlaylistEditor();

        void RedoPlaylistEditor();
    }
}
