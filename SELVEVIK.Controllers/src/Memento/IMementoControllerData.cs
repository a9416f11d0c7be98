/*
 * Holds a settable non-generic memento manager, which hides the recorded type.
 */
namespace SELVEVIK.Controllers.Memento
{
    public interface IMementoControllerData
    {
        IMementoManagerBase MementoManager { get; set; }
    }
}
