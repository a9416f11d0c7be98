/*
 * Adds media-specific state and operations to the memento-manager and data-controller links
 * inherited from IMementoControllerData and IControllerData.
 */
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Media
{
    public interface IMediaControllerData : IMementoControllerData, IControllerData
    {
        MediaData MediaData { get; }

        void ImportMediaData(MediaData data);

        void SelectPlaylist(int playListId);

        void UpdateMediaInformation();

        void RemoveUnusedInventoryItems();
    }
}
