/*
 * Acts as one facade over the render, media, data, preview, wall, network and firmware-update
 * sub-controllers: each public member forwards its arguments to one of them. Apart from disposal
 * and the reflection lookups, every call into a sub-controller in this file goes through
 * logicDispatcher. Void commands use BeginInvoke and hand nothing back. The members that must
 * return a value, and CancelPacking, use Invoke instead, and the value members copy their answer
 * out through a local that the lambda writes. The region a member sits in does not always match
 * the sub-controller it reaches: ImportSurface goes to dataController and panel assignment goes to
 * wallController. Dispose tears the sub-controllers and thread separators down directly, without
 * the dispatcher, and then unsubscribes event handlers.
 */
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Firmware;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace SELVEVIK.Controllers
{
    public partial class MainController : ControllerBase, 
        IWallController, IMediaController, IMediaControllerMemento, 
        IPreviewController, IRenderController, 
        IDataController, INetworkController, IDisposable,
        ISurfaceMemento, IPlaylistEditorMemento,
        IFirmwareUpdateController
    {
        /// <summary>
        /// These are declared with the other firmware-update members; Dispose hands this whole
        /// object to UnsubscribeAllEventHandlers only after the sub-controllers are disposed.
        /// </summary>
        public event EventHandler<UpdatePanelsFailedEventArgs> UpdatePanelsFailed;
        public event EventHandler<UpdatingPanelChangedEventArgs> UpdatingPanelChanged;
        public event EventHandler<UpdateablePanelsEventArgs> UpdateablePanels;

        #region IRenderController
        /// <summary>
        /// Each rendering command passes the same lcfFileName through to renderController with
        /// BeginInvoke, so the caller gets no completion signal or result from these methods.
        /// </summary>
        public void PrepareRendering(string lcfFileName)
        {
            logicDispatcher.BeginInvoke(() => { renderController.PrepareRendering(lcfFileName); });
        }
        public void StartRendering(string lcfFileName)
        {
            logicDispatcher.BeginInvoke(() => { renderController.StartRendering(lcfFileName); });
        }
        /// <summary>
        /// CancelRendering uses BeginInvoke like the start calls rather than Invoke, so it returns
        /// without waiting for the cancel to be carried out.
        /// </summary>
        public void CancelRendering()
        {
            logicDispatcher.BeginInvoke(() => { renderController.CancelRendering(); });
        }
        #endregion

        #region IMediaController
        /// <summary>
        /// The lambda captures the thumbnail reference, not a copy, so mediaController sees the
        /// BitmapSource as it is when the dispatcher runs the delegate.
        /// </summary>
        public void ImportInventoryItem(string mediaFileLocation, BitmapSource thumbnail)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.ImportInventoryItem(mediaFileLocation, thumbnail); });
        }
        public void RemoveInventoryItem(InventoryItem inventoryItem)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.RemoveInventoryItem(inventoryItem); });
        }
        public void UpdateInventoryItemLocationAndAllMissing(InventoryItem inventoryItem, string location)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.UpdateInventoryItemLocationAndAllMissing(inventoryItem, location); });
        }
        public void StopInventoryItem()
        {
            logicDispatcher.BeginInvoke(() => { mediaController.StopInventoryItem(); });
        }
        /// <summary>
        /// Playlist commands carry either the Playlist object or an id; SelectPlaylist takes only
        /// an id, so the id is resolved inside mediaController when the delegate runs, not at call
        /// time.
        /// </summary>
        public void AddPlaylist()
        {
            logicDispatcher.BeginInvoke(() => { mediaController.AddPlaylist(); });
        }
        public void RemovePlaylist(Playlist playlist)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.RemovePlaylist(playlist); });
        }
        /// <summary>
        /// This facade does no range checking on index; it is passed on as is.
        /// </summary>
        public void MovePlaylist(Playlist playlist, int index)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.MovePlaylist(playlist, index); });
        }
        public void ChangePlaylistName(Playlist playlist)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.ChangePlaylistName(playlist); });
        }
        public void SelectPlaylist(int playListId)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.SelectPlaylist(playListId); });
        }
        public void RemovePlaylistItem(PlaylistItem playlistItem)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.RemovePlaylistItem(playlistItem); });
        }
        public void UpdatePlaylistItem(PlaylistItem playlistItem)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.UpdatePlaylistItem(playlistItem); });
        }
        /// <summary>
        /// This overload passes no position, so where the item lands is decided by
        /// mediaController's two-argument AddInventoryItemToPlaylist.
        /// </summary>
        public void AddInventoryItemToPlaylist(int playlistId, InventoryItem inventoryItem)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.AddInventoryItemToPlaylist(playlistId, inventoryItem); });
        }
        /// <summary>
        /// Same as the overload above, but with an explicit position that is forwarded unchecked.
        /// </summary>
        public void AddInventoryItemToPlaylist(int playlistId, InventoryItem inventoryItem, int position)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.AddInventoryItemToPlaylist(playlistId, inventoryItem, position); });
        }
        /// <summary>
        /// Despite the Get prefix this returns nothing: the call goes through BeginInvoke, so any
        /// configurables it works out must reach the caller by some route other than a return
        /// value.
        /// </summary>
        public void GetConfigurablesForFadingBlock(PlaylistItem playlistItem, FadeSide fadeSide)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.GetConfigurablesForFadingBlock(playlistItem, fadeSide); });
        }
        public void SetPlaylistItemAtIndex(PlaylistItem playlistItem, int position)
        {
            logicDispatcher.BeginInvoke(() => { mediaController.SetPlaylistItemAtIndex(playlistItem, position); });
        }
        #endregion

        #region IDataController
        /// <summary>
        /// LoadProject, ExecuteSaveWorkflow and ExportSurface are all fire-and-forget; nothing here
        /// waits for the load, save or export to finish before returning.
        /// </summary>
        public void LoadProject(string projectFile)
        {
            logicDispatcher.BeginInvoke(() => { dataController.LoadProject(projectFile); });
        }
        public void ExecuteSaveWorkflow(SaveWorkflowPackage package)
        {
            logicDispatcher.BeginInvoke(() => { dataController.ExecuteSaveWorkflow(package); });
        }
        public void ExportSurface(string location, string name)
        {
            logicDispatcher.BeginInvoke(() => { dataController.ExportSurface(location, name); });
        }
        #endregion

        #region IPreviewController
        /// <summary>
        /// Preview transport commands map one to one onto previewController and return at once.
        /// </summary>
        public void PlayPreview()
        {
            logicDispatcher.BeginInvoke(() => { previewController.PlayPreview(); });
        }
        public void PausePreview()
        {
            logicDispatcher.BeginInvoke(() => { previewController.PausePreview(); });
        }
        public void StopPreview()
        {
            logicDispatcher.BeginInvoke(() => { previewController.StopPreview(); });
        }
        public void SeekToPlaylistItem(PlaylistItem playlistItem)
        {
            logicDispatcher.BeginInvoke(() => { previewController.SeekToPlaylistItem(playlistItem); });
        }
        public void FinishedPlayingPlaylist()
        {
            logicDispatcher.BeginInvoke(() => { previewController.FinishedPlayingPlaylist(); });
        }
        public void PlayNextPlaylist()
        {
            logicDispatcher.BeginInvoke(() => { previewController.PlayNextPlaylist(); });
        }
        public void PlayPreviousPlaylist()
        {
            logicDispatcher.BeginInvoke(() => { previewController.PlayPreviousPlaylist(); });
        }
        public void SetPreviewMode(PreviewMode mode)
        {
            logicDispatcher.BeginInvoke(() => { previewController.SetPreviewMode(mode); });
        }
        public void AutoSizeVirtualFrame(WallOffset wallOffset)
        {
            logicDispatcher.BeginInvoke(() => { previewController.AutoSizeVirtualFrame(wallOffset); });
        }
        public void SetWallOffset(WallOffset wallOffset)
        {
            logicDispatcher.BeginInvoke(() => { previewController.SetWallOffset(wallOffset); });
        }
        #endregion

        #region IWallController
        public void AddWallPanel()
        {
            logicDispatcher.BeginInvoke(() => { wallController.AddWallPanel(); });
        }
        /// <summary>
        /// The list itself is captured, not copied, so adding to or removing from it after this
        /// call can change what wallController.PasteWallPanels sees when the delegate runs.
        /// </summary>
        public void PasteWallPanels(List<WallPanel> panels)
        {
            logicDispatcher.BeginInvoke(() => { wallController.PasteWallPanels(panels); });
        }
        public void UpdateWallPanel(WallPanel panel)
        {
            logicDispatcher.BeginInvoke(() => { wallController.UpdateWallPanel(panel); });
        }
        /// <summary>
        /// Models.Wall is fully qualified because, inside the SELVEVIK.Controllers namespace, the
        /// bare name Wall resolves to the SELVEVIK.Controllers.Wall namespace rather than the model
        /// type.
        /// </summary>
        public void UpdateWall(Models.Wall wall)
        {
            logicDispatcher.BeginInvoke(() => { wallController.UpdateWall(wall); });
        }
        /// <summary>
        /// This sits in the wall region but goes to dataController, not wallController, as do
        /// PackAndGo, CancelPacking and CreateProject below.
        /// </summary>
        public void ImportSurface(string surfaceFile)
        {
            logicDispatcher.BeginInvoke(() => { dataController.ImportSurface(surfaceFile); });
        }
        /// <summary>
        /// Default values are filled in at each caller's compile time, so callers that omit both
        /// flags remove unused inventory items and compress. All four values are captured for the
        /// queued call.
        /// </summary>
        public void PackAndGo(string filePath, string fileName, bool removeUnusedInventoryItems = true, bool compress = true)
        {
            logicDispatcher.BeginInvoke(() => { dataController.PackAndGo(filePath, fileName, removeUnusedInventoryItems, compress); });
        }
        /// <summary>
        /// Unlike its neighbours this uses Invoke, so the caller waits until
        /// dataController.CancelPacking has run on the logic dispatcher.
        /// </summary>
        public void CancelPacking()
        {
            logicDispatcher.Invoke(() => { dataController.CancelPacking(); });
        }

        public void CreateProject()
        {
            logicDispatcher.BeginInvoke(() => { dataController.CreateProject(); });
        }

        /// <summary>
        /// The property is looked up by its string name on dataController's runtime type, so
        /// renaming that property still compiles but fails here at run time.
        /// </summary>
        public bool IsProjectSaved
        {
            get
            {
                // If there is no public property of that name, GetProperty yields null and the
                // next line throws NullReferenceException on the caller's thread, before anything
                // is dispatched.
                var property = dataController.GetType().GetProperty("IsProjectSaved");
                var getMethod = property.GetGetMethod();
                var result = false;

                // Only the getter call runs on the logic dispatcher; the cast unboxes the object
                // result, so a getter of any type other than bool throws InvalidCastException
                // inside the delegate.
                logicDispatcher.Invoke(() => { result = (bool)getMethod.Invoke(dataController, new object[] { }); });

                // Reading result right after Invoke relies on Invoke having finished the delegate
                // by the time it returns; the false default survives only if the delegate never
                // assigns it.
                return result;
            }
        }

        /// <summary>
        /// This uses the same reflection pattern as IsProjectSaved. A null from the getter passes
        /// through the string cast and is returned as null, replacing the empty-string default.
        /// </summary>
        public string ProjectName
        {
            get
            {
                var property = dataController.GetType().GetProperty("ProjectName");
                var getMethod = property.GetGetMethod();
                var result = string.Empty;

                logicDispatcher.Invoke(() => { result = (string)getMethod.Invoke(dataController, new object[] { }); });

                return result;
            }
        }

        /// <summary>
        /// This has the same string-name coupling to dataController and the same null pass-through
        /// as ProjectName.
        /// </summary>
        public string ProjectDirectory
        {
            get
            {
                var property = dataController.GetType().GetProperty("ProjectDirectory");
                var getMethod = property.GetGetMethod();
                var result = string.Empty;

                logicDispatcher.Invoke(() => { result = (string)getMethod.Invoke(dataController, new object[] { }); });

                return result;
            }
        }

        #endregion IWallController

        #region INetworkController

        /// <summary>
        /// Player commands address a player by networkConfigurationId; the id is forwarded as given
        /// and not checked against known configurations here.
        /// </summary>
        public void IdentifyPlayer(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.IdentifyPlayer(networkConfigurationId); });
        }

        public void ToggleIdentifyPlayer(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.ToggleIdentifyPlayer(networkConfigurationId); });
        }

        public void SetName(int networkConfigurationId, string name)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetName(networkConfigurationId, name); });
        }

        public void SetPlayerToMaster(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetPlayerToMaster(networkConfigurationId); });
        }

        public void SetPlayerToSlave(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetPlayerToSlave(networkConfigurationId); });
        }

        public void SetPlayerToStandalone(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetPlayerToStandalone(networkConfigurationId); });
        }

        public void SetModePlayer(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetModePlayer(networkConfigurationId); });
        }

        public void SetModeStreaming(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetModeStreaming(networkConfigurationId); });
        }

        public void SetDhcpOn(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetDhcpOn(networkConfigurationId); });
        }

        /// <summary>
        /// With DHCP off, the caller supplies address, subnet and gateway as plain strings; this
        /// method does not parse or validate them before handing them to networkController.
        /// </summary>
        public void SetDhcpOff(int networkConfigurationId, string address, string subnet, string gateway)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetDhcpOff(networkConfigurationId, address, subnet, gateway); });
        }

        /// <summary>
        /// Rotation has one method per angle rather than a parameter, so only 0, 90, 180 and 270
        /// can be requested through this facade.
        /// </summary>
        public void SetRotation0(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetRotation0(networkConfigurationId); });
        }

        public void SetRotation90(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetRotation90(networkConfigurationId); });
        }

        public void SetRotation180(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetRotation180(networkConfigurationId); });
        }

        public void SetRotation270(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SetRotation270(networkConfigurationId); });
        }

        public void SynchronizeTime(int networkConfigurationId)
        {
            logicDispatcher.BeginInvoke(() => { networkController.SynchronizeTime(networkConfigurationId); });
        }

        /// <summary>
        /// Because port is a ushort, only values from 0 to 65535 can reach networkController.
        /// </summary>
        public void AddNetworkConfiguration(string name, string address, ushort port)
        {
            logicDispatcher.BeginInvoke(() => { networkController.AddNetworkConfiguration(name, address, port); });
        }

        /// <summary>
        /// This uses Invoke because the caller needs the address back; address stays empty only if
        /// the delegate does not assign it.
        /// </summary>
        public string GetUniqueNetworkConfigurationAddress()
        {
            var address = string.Empty;
            logicDispatcher.Invoke(() => { address = networkController.GetUniqueNetworkConfigurationAddress(); });
            return address;
        }

        public void RemoveNetworkConfiguration(NetworkConfiguration networkConfiguration)
        {
            logicDispatcher.BeginInvoke(() => { networkController.RemoveNetworkConfiguration(networkConfiguration); });
        }

        public void UpdateNetworkConfiguration(NetworkConfiguration networkConfiguration)
        {
            logicDispatcher.BeginInvoke(() => { networkController.UpdateNetworkConfiguration(networkConfiguration); });
        }

        /// <summary>
        /// networkConfigurationId defaults to -1 and is forwarded unchanged. result starts as null
        /// and is replaced by networkController's answer once Invoke has run the delegate.
        /// </summary>
        public NetworkConfigurationValidationResult ValidateNetworkConfiguration(string address, ushort port, int networkConfigurationId = -1)
        {
            NetworkConfigurationValidationResult result = null;

            logicDispatcher.Invoke(() => { result = networkController.ValidateNetworkConfiguration(address, port, networkConfigurationId); });

            return result;
        }

        /// <summary>
        /// This only makes the request; the method itself does no scheduling and returns
        /// immediately.
        /// </summary>
        public void CheckPeriodicallyNetworkConfigurations()
        {
            logicDispatcher.BeginInvoke(() => { networkController.CheckPeriodicallyNetworkConfigurations(); });
        }

        /// <summary>
        /// Assignment and panel removal live in the network region but are routed to
        /// wallController.
        /// </summary>
        public void AssignNetworkConfiguration(WallPanel panel, NetworkConfiguration configuration)
        {
            logicDispatcher.BeginInvoke(() => { wallController.AssignNetworkConfiguration(panel, configuration); });
        }

        public void UnassignNetworkConfiguration(WallPanel panel)
        {
            logicDispatcher.BeginInvoke(() => { wallController.UnassignNetworkConfiguration(panel); });
        }

        public void RemoveWallPanel(WallPanel panelToRemove)
        {
            logicDispatcher.BeginInvoke(() => { wallController.RemoveWallPanel(panelToRemove); });
        }

        /// <summary>
        /// The IEnumerable is captured as is: if it is a lazy query, it is enumerated only when
        /// wallController walks it inside the queued delegate, against whatever its source holds
        /// then.
        /// </summary>
        public void RemoveWallPanels(IEnumerable<WallPanel> panelsToRemove)
        {
            logicDispatcher.BeginInvoke(() => { wallController.RemoveWallPanels(panelsToRemove); });
        }

        public void AutoCorrectWallPanel(WallPanel panel)
        {
            logicDispatcher.BeginInvoke(() => { wallController.AutoCorrectWallPanel(panel); });
        }

        public void AutoCorrectWallPanels(IEnumerable<WallPanel> panels)
        {
            logicDispatcher.BeginInvoke(() => { wallController.AutoCorrectWallPanels(panels); });
        }

        public void RetrieveAssignedNetworkConfigurations()
        {
            logicDispatcher.BeginInvoke(() => { networkController.RetrieveAssignedNetworkConfigurations(); });
        }

        public void DiscoverPanels(AvailableNetworkAdapter adapter)
        {
            logicDispatcher.BeginInvoke(() => { networkController.DiscoverPanels(adapter); });
        }

        public void RetrieveAvailableNetworkAdapters()
        {
            logicDispatcher.BeginInvoke(() => { networkController.RetrieveAvailableNetworkAdapters(); });
        }

        /// <summary>
        /// options is handed on unchanged. CancelContentUpload below also uses BeginInvoke, so it
        /// does not wait for the upload to stop.
        /// </summary>
        public void UploadContentToPanels(UploadOptions options)
        {
            logicDispatcher.BeginInvoke(() => { networkController.UploadContentToPanels(options); });
        }

        public void CancelContentUpload()
        {
            logicDispatcher.BeginInvoke(() => { networkController.CancelContentUpload(); });
        }

        /// <summary>
        /// Status checks, version checks and installs are all fire-and-forget; none of them returns
        /// data to the caller.
        /// </summary>
        public void CheckStatusOfPanels()
        {
            logicDispatcher.BeginInvoke(() => { networkController.CheckStatusOfPanels(); });
        }

        public void CheckNewVersionAvailable()
        {
            logicDispatcher.BeginInvoke(() => { networkController.CheckNewVersionAvailable(); });
        }

        public void InstallNewVersion()
        {
            logicDispatcher.BeginInvoke(() => { networkController.InstallNewVersion(); });
        }

        public void ImportOnlineSurface()
        {
            logicDispatcher.BeginInvoke(() => { networkController.ImportOnlineSurface(); });
        }

        /// <summary>
        /// Unlike the parameterless overload above, this one passes a specific configuration
        /// through to networkController.
        /// </summary>
        public void ImportOnlineSurface(NetworkConfiguration networkConfiguration)
        {
            logicDispatcher.BeginInvoke(() => { networkController.ImportOnlineSurface(networkConfiguration); });
        }

        /// <summary>
        /// The credentials stay captured in the closure as plain strings until the delegate runs.
        /// </summary>
        public void Authenticate(NetworkConfiguration configuration, string username, string password)
        {
            logicDispatcher.BeginInvoke(() => { networkController.Authenticate(configuration, username, password); });
        }

        public void OpenControlPagesAssignedPanels()
        {
            logicDispatcher.BeginInvoke(() => { networkController.OpenControlPagesAssignedPanels(); });
        }

        #endregion INetworkController

        #region IDisposable

        /// <summary>
        /// Disposal runs on the calling thread rather than through logicDispatcher. Only after
        /// every sub-controller is disposed does it hand this object to
        /// UnsubscribeAllEventHandlers.
        /// </summary>
        public override void Dispose()
        {
            DisposeAllConstructedControllers();
            Common.Utilities.UnsubscribeAllEventHandlers(this);
        }

        /// <summary>
        /// slicerThreadSeparator is disposed before slicerController, and playerThreadSeparator
        /// before playerController. There is no try block, so an exception from any Dispose call
        /// skips every call after it.
        /// </summary>
        private void DisposeAllConstructedControllers()
        {
            dataController.Dispose();
            mediaController.Dispose();
            networkController.Dispose();
            previewController.Dispose();
            renderController.Dispose();
            wallController.Dispose();
            firmwareUpdateController.Dispose();
            slicerThreadSeparator.Dispose();
            slicerController.Dispose();
            playerThreadSeparator.Dispose();
            playerController.Dispose();
            // The pack and go separator also disposes packAndGoController.
            packAndGoThreadSeparator.Dispose();
        }

        #endregion IDisposable

        #region ISurfaceMemento

        /// <summary>
        /// Surface undo and redo go to dataController rather than wallController and return before
        /// the undo or redo has been applied.
        /// </summary>
        public void UndoSurfaceConfigurator()
        {
            logicDispatcher.BeginInvoke(() => { dataController.UndoSurfaceConfigurator(); });
        }

        public void RedoSurfaceConfigurator()
        {
            logicDispatcher.BeginInvoke(() => { dataController.RedoSurfaceConfigurator(); });
        }

        #endregion ISurfaceMemento

        #region IPlaylistEditorMemento

        /// <summary>
        /// Playlist-editor undo and redo also go to dataController rather than mediaController.
        /// </summary>
        public void UndoPlaylistEditor()
        {
            logicDispatcher.BeginInvoke(() => { dataController.UndoPlaylistEditor(); });
        }

        public void RedoPlaylistEditor()
        {
            logicDispatcher.BeginInvoke(() => { dataController.RedoPlaylistEditor(); });
        }

        #endregion IPlaylistEditorMemento

        #region IFirmwareUpdateController
        /// <summary>
        /// The configurations list is captured, not copied, so firmwareUpdateController sees its
        /// contents as they are when the delegate runs.
        /// </summary>
        public void UpdatePanels(List<NetworkConfiguration> configurations)
        {
            logicDispatcher.BeginInvoke(() => { firmwareUpdateController.UpdatePanels(configurations); });
        }

        /// <summary>
        /// This cancels one panel's update by its FirmwareUpdateStatus object, which is passed
        /// through unchanged.
        /// </summary>
        public void CancelUpdate(FirmwareUpdateStatus panel)
        {
            logicDispatcher.BeginInvoke(() => { firmwareUpdateController.CancelUpdate(panel); });
        }

        public void RetrieveUpdateablePanels()
        {
            logicDispatcher.BeginInvoke(() => { firmwareUpdateController.RetrieveUpdateablePanels(); });
        }
        #endregion IFirmwareUpdateController
    }
}
