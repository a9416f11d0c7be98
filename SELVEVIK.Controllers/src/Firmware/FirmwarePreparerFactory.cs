/*
 * Hands out a new FirmwarePreparer on each Create call.
 */
namespace SELVEVIK.Controllers.Firmware
{
    public class FirmwarePreparerFactory : IFirmwarePreparerFactory
    {
        public IFirmwarePreparer Create()
        {
            return new FirmwarePreparer();
        }
    }
}
