/*
 * Lets each controller-data object hold a settable reference to shared project data.
 */
namespace SELVEVIK.Controllers.Data
{
    public interface IControllerData
    {
        IDataControllerData DataController { get; set; }
    }
}
