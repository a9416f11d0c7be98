using System;
using System.Threading.Tasks;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Controllers.Network.Http.Download
{
    /// <summary>
    /// Downloads files from an FX panel.
    /// </summary>
    public class Downloader : IDownloader
    {
        private readonly IDispatcher logicDispatcher;

        // Constructs from a user-specified address.
        private readonly DownloadService client;

        /// <summary>
        /// IP address of the panel to download
        /// </summary>
        private readonly string address;

        /// <summary>
        /// Port of the panel to download
        /// </summary>
        private readonly ushort port;

        /// <summary>
        /// Occurs when the progress of a download is updated.
        /// </summary>
        public event EventHandler<ProgressEventArgs> DownloadProgressUpdate;

        /// <summary>
        /// Occurs when a file downloaded is completed.
        /// </summary>
        public event EventHandler<CompletedEventArgs> DownloadCompleted;

        /// <summary>
        /// Occurs when a file downloaded has failed.
        /// </summary>
        public event EventHandler<FailedEventArgs> DownloadFailed;

        /// <summary>
        /// Occurs when a download has been cancel.
        /// </summary>
        public event EventHandler<EventArgs> DownloadCancelled;

        /// <summary>
        /// Gets or sets the guid assigned to the downloader instance.
        /// </summary>
        public Guid Id { get; private set; }

        public bool IsCancelled { get; private set; }

        public bool IsDownloading { get; private set; }

        /// <summary>
        /// Throws if the logic dispatcher is not registered, so SystemServices must be set up
        /// before any Downloader is created. Every event this class raises is posted to that
        /// dispatcher.
        /// </summary>
        public Downloader(NetworkConfiguration config)
        {
            this.Id = Guid.NewGuid();
            this.address = config.Address;
            this.port = config.Port;
            this.client = new DownloadService(config.Address, config.Port, config.Mac, AuthService.Instance);
            this.IsDownloading = false;
            this.IsCancelled = false;

            try
            {
                this.logicDispatcher = SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                throw new Exception("The logic dispatcher has not been registered.");
            }
        }

        /// <summary>
        /// Cancel a current download.
        /// </summary>
        public void CancelDownload()
        {
            // With no download running, the cancelled event is raised at once so the caller still
            // gets confirmation. The flag is left unset, so the next download starts uncancelled.
            if (!this.IsDownloading)
            {
                this.RaiseDownloadCancelledEvent(EventArgs.Empty);
                return;
            }

            // The flag is set before the client is cancelled so the background task, when the
            // awaited action returns or throws, reports cancellation rather than failure or
            // completion.
            this.IsCancelled = true;
            this.client.Cancel();
        }

        /// <summary>
        /// Downlods a tar file to the destination directory name.
        /// Expected unpacked look is
        /// content
        /// -theme
        /// ----some file
        /// ----some file
        /// ----some directory
        ///          -some file
        /// 
        /// destination = some directory path
        /// </summary>
        public void DownloadContent(string file, string destination)
        {
            this.DownloadFile(file, destination, (d, f, o) => d.DownloadContent(f, o));
        }

        /// <summary>
        /// Work horse of the class that contains the common points between upload and download
        /// </summary>
        /// <param name="action">Point at which the file is actually downloaded</param>
        /// <param name="file">File to download</param>
        private void DownloadFile(string file, string destination, Func<DownloadService, string, string, Task> action)
        {
            // The 0% update is raised before the work is queued, so listeners see the start before
            // any service progress.
            ProgressEventArgs progressEvent = new ProgressEventArgs
            {
                Address = this.address,
                Port = this.port,
                PercentageCompleted = 0
            };
            this.RaiseProgressUpdateEvent(progressEvent);

            // The flag is set before the task is queued, so a cancel that comes before the task
            // runs still reaches it.
            this.IsDownloading = true;

            // The task is not awaited, so this method returns at once. Results arrive only through
            // the progress, completed, failed and cancelled events.
            Task.Factory.StartNew(async () =>
            {
                CompletedEventArgs completedEvent;

                // Adds this downloader's address and port to the service's progress, so listeners
                // can tell panels apart.
                void DownloadServiceOnProgress(object s, Services.Web.ProgressEventArgs e)
                {
                    var progress = new ProgressEventArgs
                    {
                        Address = this.address,
                        Port = this.port,
                        PercentageCompleted = e.ProgressPercentage
                    };

                    this.RaiseProgressUpdateEvent(progress);
                }

                try
                {
                    this.client.Progress += DownloadServiceOnProgress;
                    await action(this.client, file, destination);

                    // The action may finish normally after a cancel. Throwing here sends the run
                    // through catch and finally, so it is reported as cancelled and not as
                    // completed.
                    if (this.IsCancelled)
                    {
                        throw new Exception("Cancelled upload.");
                    }

                    completedEvent = new CompletedEventArgs
                    {
                        Address = this.address,
                        Port = this.port
                    };

                    this.RaiseDownloadCompletedEvent(completedEvent);
                }
                catch (Exception ex)
                {
                    // A cancelled run raises no failed event. The cancelled event is raised from
                    // finally instead.
                    if (!this.IsCancelled)
                    {
                        var args = new FailedEventArgs
                        {
                            Host = this.address,
                            Port = this.port,
                            Exception = ex
                        };

                        this.RaiseDownloadFailedEvent(args);
                    }
                }
                finally
                {
                    if (this.IsCancelled)
                    {
                        this.RaiseDownloadCancelledEvent(EventArgs.Empty);
                    }

                    // The progress handler is removed and both flags are reset after every run,
                    // so the same instance can start another download.
                    this.client.Progress -= DownloadServiceOnProgress;
                    this.IsCancelled = false;
                    this.IsDownloading = false;
                }
            });
        }

        /// <summary>
        /// Raises the <see cref="DownloadProgressUpdate"/> event.
        /// </summary>
        private void RaiseProgressUpdateEvent(ProgressEventArgs e)
        {
            // The delegate is copied before the null check so an unsubscribe in between cannot
            // null it. Handlers run later on the logic dispatcher, not on the calling thread.
            var handler = this.DownloadProgressUpdate;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Raises the <see cref="DownloadCompleted"/> event.
        /// </summary>
        private void RaiseDownloadCompletedEvent(CompletedEventArgs e)
        {
            var handler = this.DownloadCompleted;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Raises the <see cref="DownloadFailed"/> event.
        /// </summary>
        private void RaiseDownloadFailedEvent(FailedEventArgs e)
        {
            var handler = this.DownloadFailed;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Raises the <see cref="DownloadCancelled"/> event.
        /// </summary>
        private void RaiseDownloadCancelledEvent(EventArgs e)
        {
            var handler = this.DownloadCancelled;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }
    }
}
