/*
 * Adds network state to the memento and data-controller links. It also repeats
 * CancelContentUpload, CancelledUploadingContent and ToggleIdentifyPlayer from INetworkController,
 * so a class implementing both interfaces can satisfy each with one member.
 */
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Network
{
    public interface INetworkControllerData : IMementoControllerData, IControllerData
    {
        NetworkData NetworkData { get; }

        void ImportNetworkData(NetworkData data);
        void LinkWallPanelOnNetworkConfiguration(int networkConfigurationId, string wallPanelId);
        void ToggleIdentifyPlayer(int networkConfigurationId);

        event EventHandler CancelledUploadingContent;
        void CancelContentUpload();
    }
}
