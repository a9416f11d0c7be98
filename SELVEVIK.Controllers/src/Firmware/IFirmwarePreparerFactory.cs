/*
 * Declares a parameterless factory that returns an IFirmwarePreparer.
 */
namespace SELVEVIK.Controllers.Firmware
{
    public interface IFirmwarePreparerFactory
    {
        IFirmwarePreparer Create();
    }
}
