/*
 * Runs a firmware update across chosen panels and reports each panel's progress through events.
 * UpdatePanels prepares the firmware, then one uploader per panel is started and a
 * FirmwareUpdateStatus is tracked for each. After an upload completes, a StatusMonitor waits for
 * the panel to go offline and return, then the player controller checks the panel and
 * OnPanelStatusChecked compares its firmware. Each panel that ends updated, failed or cancelled
 * leaves firmwareUpdateStatuses, and UpdatedPanels fires once that list is empty after a status
 * change. DataController must be set before RetrieveUpdateablePanels or UpdatePanels runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Network.Http;
using SELVEVIK.Controllers.Network.Http.Upload;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Controllers.Firmware
{
    public class FirmwareUpdateController : ControllerBase, IFirmwareUpdateController, IFirmwareControllerData
    {
        public event EventHandler UpdatingPanels;
        public event EventHandler UpdatedPanels;
        public event EventHandler<UpdatePanelsFailedEventArgs> UpdatePanelsFailed;
        public event EventHandler<UpdatingPanelChangedEventArgs> UpdatingPanelChanged;
        public event EventHandler<UpdateablePanelsEventArgs> UpdateablePanels;
        private IPlayerController playerController;

        /// <summary>
        /// Source of the stored network configurations; every lookup by panel Id goes against its
        /// list, not against the objects callers pass in.
        /// </summary>
        public IDataControllerData DataController { private get; set; }

        private readonly IFirmwarePreparerFactory firmwarePreparerFactory;
        private readonly IUploaderFactory uploaderFactory;
        private readonly IStatusMonitorFactory statusMonitorFactory;
        /// <summary>
        /// Statuses of panels still in progress in the latest run; a panel leaves the list when it
        /// finishes, so an empty list means the run is over. Null until an UpdatePanels call
        /// reaches the upload step.
        /// </summary>
        private List<FirmwareUpdateStatus> firmwareUpdateStatuses;
        /// <summary>
        /// Uploaders of the latest run keyed by panel Id; entries stay after a panel finishes, so
        /// CancelUpdate relies on the status list to skip finished panels.
        /// </summary>
        private Dictionary<int, IUploader> firmwareUploaders; 

        public IPlayerController PlayerController
        {
            private get { return playerController; }
            // Unsubscribing before the field changes detaches OnPanelStatusChecked from the old
            // controller, so its status replies no longer reach this instance; assigning null only
            // detaches.
            set
            {
                UnsubscribeFromPreviousPlayerController();
                playerController = value;
                SubscribeToPlayerController();
            }
        }

        public FirmwareUpdateController(IPlayerController playerController)
        {
            // Assigned through the property so OnPanelStatusChecked is subscribed from the start.
            PlayerController = playerController;

            try
            {
                // Monitors created later queue their Online, Offline and Timeout events on the
                // logic dispatcher.
                statusMonitorFactory = new StatusMonitorFactory(SystemServices.Dispatchers[DispatcherId.Logic]);
            }
            catch
            {
                // Any failure of the lookup surfaces as this message; the original exception is
                // not kept.
                throw new Exception("The logic dispatcher has not been registered.");
            }
            
            firmwarePreparerFactory = new FirmwarePreparerFactory();
            uploaderFactory = new UploaderFactory();
        }

        public void RetrieveUpdateablePanels()
        {
            // Only online, authenticated configurations are offered; FindAll returns a new list,
            // empty when none match, and the event is raised either way.
            List<NetworkConfiguration> networkConfigurations = DataController.NetworkData.NetworkConfigurations.FindAll(n => n.IsOnline && n.IsAuthenticated);

            RaiseUpdateablePanelsEvent(
                new UpdateablePanelsEventArgs
                {
                    NetworkConfigurations = networkConfigurations
                });
        }

        public void CancelUpdate(FirmwareUpdateStatus panel)
        {
            // Matched by Id, so the caller may pass a copy; a panel that already finished was
            // removed from the list and is ignored.
            FirmwareUpdateStatus firmwareToBeCanceled = firmwareUpdateStatuses.FirstOrDefault(f=>f.Id == panel.Id);
            if (firmwareToBeCanceled == null)
                return;

            if(!firmwareToBeCanceled.CanCancel)
                return;

            if (firmwareUploaders == null)
                return;

            if (!firmwareUploaders.ContainsKey(firmwareToBeCanceled.Id))
                return;

            IUploader uploader = firmwareUploaders[firmwareToBeCanceled.Id];
            // The outcome arrives later through the uploader's UploadCancelled event, which marks
            // the panel Cancelled.
            uploader.CancelUpload();
        }

        public void UpdatePanels(List<NetworkConfiguration> configurations)
        {
            // A null list raises no events, unlike an empty one, which fails below with the
            // no-selection reason.
            if (configurations == null)
                return;
            
            // UpdatingPanels is raised before any check, so handlers may see UpdatePanelsFailed
            // right after it.
            RaiseUpdatingPanelsEvent();

            // Keeps the stored configurations whose Id appears among the passed ones; passed Ids 2
            // and 9 against stored Ids 1, 2 and 3 select only stored panel 2.
            List<NetworkConfiguration> selectedConfigurations = DataController.NetworkData.NetworkConfigurations.Where(n => configurations.Exists(c => c.Id == n.Id)).ToList();

            if (!selectedConfigurations.Any())
            {
                RaiseUpdatePanelsFailedEvent(
                    new UpdatePanelsFailedEventArgs
                    {
                        Reason = "No LTP selected."
                    });

                return;
            }

            string[] phytecFilesToBeUploaded;

            try
            {
                phytecFilesToBeUploaded = PrepareFirmwareForThePhytecPlatform();
            }
            catch (Exception)
            {
                // Any preparation error becomes a generic reason; the exception itself is not
                // passed on.
                RaiseUpdatePanelsFailedEvent(
                    new UpdatePanelsFailedEventArgs
                    {
                        Reason = "Preparing firmware update failed."
                    });
                return;
            }
            
            // Only the first prepared file is sent, and the same file goes to every selected
            // panel.
            UploadFirmwareToPanels(selectedConfigurations, phytecFilesToBeUploaded[0]);
        }

        private void UploadFirmwareToPanels(IEnumerable<NetworkConfiguration> selectedConfigurations, string phytecFile)
        {
            // Fresh collections per run, so CancelUpdate and OnPanelStatusChecked see only the
            // panels of this run.
            firmwareUpdateStatuses = new List<FirmwareUpdateStatus>();
            firmwareUploaders = new Dictionary<int, IUploader>();

            foreach (NetworkConfiguration selectedConfiguration in selectedConfigurations)
            {
                // AutoMapper builds the status from the configuration; its Id is later matched
                // against the stored configuration Ids.
                FirmwareUpdateStatus firmwareUpdateStatus = Mapper.Map<FirmwareUpdateStatus>(selectedConfiguration);
                firmwareUpdateStatuses.Add(firmwareUpdateStatus);

                IUploader uploader = uploaderFactory.Create(selectedConfiguration);
                firmwareUploaders.Add(firmwareUpdateStatus.Id, uploader);

                // firmwareUpdateStatus is declared inside the loop, so each handler captures its
                // own panel's status object.
                uploader.UploadCancelled += (s, e) => CancelledUpdatingPanel(firmwareUpdateStatus);
                uploader.UploadFailed += (s, e) => FailedUpdatingPanel(firmwareUpdateStatus, e.Exception);
                uploader.UploadProgressUpdate += (s, e) => ProgressUploadingFirmwareToPanel(firmwareUpdateStatus, e.PercentageCompleted);
                // UploadCompleted runs both handlers in the order they were attached: first the
                // reboot wait is started, then Installing is reported.
                uploader.UploadCompleted += (s, e) => WaitForPanelToRebootAndCheckStatus(firmwareUpdateStatus, selectedConfiguration);

                // Adding the status before this call keeps the list non-empty, so reporting
                // Uploading does not itself trigger UpdatedPanels.
                ChangePanelStatus(firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus.Uploading);
                uploader.UploadCompleted += (s, e) => ChangePanelStatus(firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus.Installing);
                // Handlers are attached before the upload starts, so events the uploader raises
                // from the start reach them.
                uploader.UploadFirmware(phytecFile);
            }
        }

        /// <summary>
        /// Waits for the panel to reboot after its upload: offline first, then online, within one
        /// four-minute budget shared by both phases.
        /// </summary>
        private void WaitForPanelToRebootAndCheckStatus(FirmwareUpdateStatus firmwareUpdateStatus, NetworkConfiguration config)
        {
            IStatusMonitor panelRebootMonitor = statusMonitorFactory.Create(config);

            TimeSpan maximumUpdateTime = TimeSpan.FromMinutes(4);
            DateTime updateStartedTime = SystemServices.Now;

            // Set on the status object only; handlers see it with the Installing change raised
            // right after this method returns.
            firmwareUpdateStatus.EstimatedUpdateTime = maximumUpdateTime;
            // One Timeout handler covers both waits, so running out of time in either phase marks
            // the panel UpdateFailed.
            panelRebootMonitor.Timeout += (s,e) => FailedUpdatingPanel(firmwareUpdateStatus, "Reboot of LTP took too long.");
            panelRebootMonitor.Offline += (s, e) => WaitForPanelToBoot(maximumUpdateTime, updateStartedTime, panelRebootMonitor);
            panelRebootMonitor.Online += (s, e) => CheckPanelIfFirmwareIsUpdated(firmwareUpdateStatus);

            // Online is only awaited after Offline fires, so a panel that never appears to go down
            // ends in Timeout.
            panelRebootMonitor.WaitForOffline(maximumUpdateTime); 
        }

        private void OnPanelStatusChecked(object sender, StatusCheckedEventArgs e)
        {
            if (firmwareUpdateStatuses == null)
                return;

            // Replies are matched by FirmwareStatusCheckId to the ConnectionId set in
            // CheckPanelIfFirmwareIsUpdated; replies for other checks or for panels already
            // finished are ignored.
            FirmwareUpdateStatus firmwareUpdateStatus = firmwareUpdateStatuses.FirstOrDefault(f=>f.FirmwareStatusCheckId == e.ConnectionId);

            if (firmwareUpdateStatus == null)
                return;

            // Any firmware other than NetworkConfiguration.FirmwareVersionIncluded counts as a
            // failed update.
            if (e.Firmware == NetworkConfiguration.FirmwareVersionIncluded)
            {
                SuccessfulUpdatedPanel(firmwareUpdateStatus);
            }
            else
            {
                FailedUpdatingPanel(firmwareUpdateStatus, "The LTP is not updated to the newest version.");
            }
        }

        private static void WaitForPanelToBoot(TimeSpan maximumUpdateTime, DateTime updateStartedTime, IStatusMonitor panelRebootMonitor)
        {
            // Passes the unused part of the budget: a panel that went offline after 1 of the 4
            // minutes gets 3 minutes to come back; past 4 minutes, the negative remainder times
            // out after the first poll.
            panelRebootMonitor.WaitForOnline(maximumUpdateTime - (SystemServices.Now - updateStartedTime)); 
        }

        private void CheckPanelIfFirmwareIsUpdated(FirmwareUpdateStatus firmwareUpdateStatus)
        {
            // First throws if the stored configuration with this Id has been removed since the run
            // began.
            NetworkConfiguration networkConfiguration = DataController.NetworkData.NetworkConfigurations.First(n => n.Id == firmwareUpdateStatus.Id);
            // Cloned so the ConnectionId change below does not alter the stored configuration.
            networkConfiguration = (NetworkConfiguration)networkConfiguration.Clone();
            // This ConnectionId is what OnPanelStatusChecked uses to find the status again.
            networkConfiguration.ConnectionId = firmwareUpdateStatus.FirmwareStatusCheckId;

            ChangePanelStatus(firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus.Validating);
            playerController.CheckStatusOfPanel(networkConfiguration);
        }

        private string[] PrepareFirmwareForThePhytecPlatform()
        {
            return firmwarePreparerFactory.Create().Prepare();
        }

        private void FailedUpdatingPanel(FirmwareUpdateStatus firmwareUpdateStatus, Exception exception)
        {
            FailedUpdatingPanel(firmwareUpdateStatus, exception.Message);
        }

        private void FailedUpdatingPanel(FirmwareUpdateStatus firmwareUpdateStatus, string message)
        {
            // Removed before the change is raised so the empty-list test in
            // RaiseUpdatingPanelChangedEvent counts this panel as finished; the success and cancel
            // paths keep the same order.
            firmwareUpdateStatuses.Remove(firmwareUpdateStatus);
            ChangePanelStatus(firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus.UpdateFailed, message);
        }

        private void SuccessfulUpdatedPanel(FirmwareUpdateStatus firmwareUpdateStatus)
        {
            firmwareUpdateStatuses.Remove(firmwareUpdateStatus);
            ChangePanelStatus(firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus.Updated);
        }

        private void CancelledUpdatingPanel(FirmwareUpdateStatus firmwareUpdateStatus)
        {
            firmwareUpdateStatuses.Remove(firmwareUpdateStatus);
            ChangePanelStatus(firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus.Cancelled);
        }

        private void ChangePanelStatus(FirmwareUpdateStatus firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus status, string message)
        {
            firmwareUpdateStatus.Status = status; 
            RaiseUpdatingPanelChangedEvent(
                new UpdatingPanelChangedEventArgs
                {
                    UpdateStatus = firmwareUpdateStatus,
                    Message = message
                });
        }

        private void ChangePanelStatus(FirmwareUpdateStatus firmwareUpdateStatus, FirmwareUpdateStatus.UpdateStatus status)
        {
            firmwareUpdateStatus.Status = status;
            RaiseUpdatingPanelChangedEvent(
                new UpdatingPanelChangedEventArgs
                {
                    UpdateStatus = firmwareUpdateStatus
                });
        }

        private void ProgressUploadingFirmwareToPanel(FirmwareUpdateStatus firmwareUpdateStatus, double progress)
        {
            // Only the percentage changes; Status is left as it was.
            firmwareUpdateStatus.UploadProgress = progress;
                RaiseUpdatingPanelChangedEvent(
                    new UpdatingPanelChangedEventArgs
                    {
                        UpdateStatus = firmwareUpdateStatus
                    });
        }

        private void SubscribeToPlayerController()
        {
            if (playerController != null)
            {
                PlayerController.StatusChecked += OnPanelStatusChecked;
            }
        }

        private void UnsubscribeFromPreviousPlayerController()
        {
            if (playerController != null)
            {
                PlayerController.StatusChecked -= OnPanelStatusChecked;
            }
        }

        public override void Dispose()
        {
            // Only detaches from the player controller; uploaders and monitors already started are
            // not touched here.
            UnsubscribeFromPreviousPlayerController();
        }

        private void RaiseUpdateablePanelsEvent(UpdateablePanelsEventArgs e)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // a null delegate.
            EventHandler<UpdateablePanelsEventArgs> handler = UpdateablePanels;
            if (handler != null) handler(this, e);
        }

        private void RaiseUpdatingPanelsEvent()
        {
            EventHandler handler = UpdatingPanels;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void RaiseUpdatedPanelsEvent()
        {
            EventHandler handler = UpdatedPanels;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void RaiseUpdatePanelsFailedEvent(UpdatePanelsFailedEventArgs e)
        {
            EventHandler<UpdatePanelsFailedEventArgs> handler = UpdatePanelsFailed;
            if (handler != null) handler(this, e);
        }

        private void RaiseUpdatingPanelChangedEvent(UpdatingPanelChangedEventArgs e)
        {
            EventHandler<UpdatingPanelChangedEventArgs> handler = UpdatingPanelChanged;
            if (handler != null) handler(this, e);

            // With two panels, the first failing leaves one status and nothing more; the second
            // updating empties the list, so UpdatedPanels follows its UpdatingPanelChanged.
            if (!firmwareUpdateStatuses.Any())
            {
                RaiseUpdatedPanelsEvent();
            }
        }
    }
}
