/*
 * Declares the same three recording calls as IMementoManagerBase, without inheriting from it.
 */
namespace SELVEVIK.Controllers.Memento
{
    public interface IMementoController
    {
        void ActivateRecording();

        void DeactivateRecording();
        
        void Record();
    }
}
