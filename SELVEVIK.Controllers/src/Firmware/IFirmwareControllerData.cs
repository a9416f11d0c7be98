using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Player;

namespace SELVEVIK.Controllers.Firmware
{
    /// <summary>
    /// What the owner hands the firmware update controller: the shared project data and the
    /// player controller.
    /// </summary>
    public interface IFirmwareControllerData
    {
        IDataControllerData DataController { set; }

        IPlayerController PlayerController { set; }
    }
}
