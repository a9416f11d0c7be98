/*
 * Describes an upload job identified by a Guid that sends either one firmware file or an array of
 * content files. Progress, completion, failure and cancellation arrive through events, because
 * both upload methods return nothing.
 */
using System;

namespace SELVEVIK.Controllers.Network.Http.Upload
{
    public interface IUploader
    {
        event EventHandler<ProgressEventArgs> UploadProgressUpdate;
        event EventHandler<CompletedEventArgs> UploadCompleted;
        event EventHandler<FailedEventArgs> UploadFailed;
        event EventHandler<EventArgs> UploadCancelled;

        Guid Id { get; }
        void CancelUpload();
        void UploadFirmware(string file);
        void UploadContent(string[] files);
    }
}
