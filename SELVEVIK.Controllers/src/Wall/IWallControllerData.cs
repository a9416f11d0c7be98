/*
 * Data side of the wall editor. It holds WallData, which ImportWallData replaces as a whole, and
 * links a wall panel, identified by its string id, to a network configuration identified by an
 * integer id.
 */
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Wall
{
    public interface IWallControllerData : IMementoControllerData, IControllerData
    {
        WallData WallData { get; }
        void ImportWallData(WallData wallData);
        void LinkNetworkConfigurationOnWallPanel(string wallPanelId, int networkConfigurationId);
    }
}
