/*
 * Describes a download job identified by a Guid. DownloadContent takes a file and a destination
 * and returns nothing, so progress, completion, failure and cancellation reach callers through the
 * four events.
 */
using System;

namespace SELVEVIK.Controllers.Network.Http.Download
{
    public interface IDownloader
    {
        event EventHandler<ProgressEventArgs> DownloadProgressUpdate;
        event EventHandler<CompletedEventArgs> DownloadCompleted;
        event EventHandler<FailedEventArgs> DownloadFailed;
        event EventHandler<EventArgs> DownloadCancelled;

        Guid Id { get; }
        void CancelDownload();
        void DownloadContent(string file, string destination);
    }
}
