/*
 * Splits the recording controls into a non-generic base, so they can be called without knowing T.
 * CanUndo and CanRedo let a caller test before calling Undo or Redo.
 */
namespace SELVEVIK.Controllers.Memento
{
    public interface IMementoManagerBase
    {
        void ActivateRecording();

        void DeactivateRecording();

        void Record();
    }

    public interface IMementoManager<T> : IMementoManagerBase
    {
        void SetRootAndClearHistory(T root);

        bool CanUndo();

        T Undo();

        bool CanRedo();

        T Redo();
    }
}
