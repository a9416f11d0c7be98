/*
 * Tracks one device's firmware update: its network endpoint, upload progress, estimated time,
 * failure text and a lifecycle state that starts at Idle and decides whether cancelling is
 * allowed.
 */
using System;

namespace SELVEVIK.Models
{
    public class FirmwareUpdateStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public ushort Port { get; set; }

        public string FirmwareStatusCheckId { get; set; }

        /// <summary>
        /// Only the Uploading state is cancellable; once the status moves to Installing or later this
        /// turns false.
        /// </summary>
        public bool CanCancel => Status == UpdateStatus.Uploading;
        /// <summary>
        /// IsCancelled is a separate flag, so setting it changes neither Status nor CanCancel,
        /// which reads only Status.
        /// </summary>
        public bool IsCancelled { get; set; }

        public double UploadProgress { get; set; }
        public UpdateStatus Status { get; set; }
        public TimeSpan EstimatedUpdateTime { get; set; }

        public string FailedMessage { get; set; }

        public FirmwareUpdateStatus()
        {
            // Each new instance gets its own random GUID string, so two statuses created for the
            // same device still carry distinct check IDs.
            FirmwareStatusCheckId = Guid.NewGuid().ToString();
            Status = UpdateStatus.Idle;
        }

        public enum UpdateStatus
        {
            Idle,
            Uploading,
            Installing,
            Validating,
            Updated,
            UpdateFailed,
            Cancelled
        }
    }
}
