using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Controllers.Network.Http.Upload
{
    /// <summary>
    /// Uploads files to an FX panel.
    /// </summary>
    public class Uploader : IUploader
    {
        private readonly IDispatcher logicDispatcher;

        // Constructs from a user-specified address.
        private readonly UploadService client;

        /// <summary>
        /// IP address of the panel to upload
        /// </summary>
        private readonly string address;

        /// <summary>
        /// Port of the panel to upload
        /// </summary>
        private readonly ushort port;

        /// <summary>
        /// Converts .NET exceptions coming from UploadService to a friendlier
        /// message to show the user.
        /// </summary>
        private readonly UploaderExceptionMessageConverter uploaderExceptionMessageConverter;

        /// <summary>
        /// Occurs when the progress of an upload is updated.
        /// </summary>
        public event EventHandler<ProgressEventArgs> UploadProgressUpdate;

        /// <summary>
        /// Occurs when a file is uploaded.
        /// </summary>
        public event EventHandler<CompletedEventArgs> UploadCompleted;

        /// <summary>
        /// Occurs when a file upload has failed.
        /// </summary>
        public event EventHandler<FailedEventArgs> UploadFailed;

        /// <summary>
        /// Occurs when an upload has been cancelled.
        /// </summary>
        public event EventHandler<EventArgs> UploadCancelled;

        /// <summary>
        /// Gets or sets the guid assigned to the Uploader instance.
        /// </summary>
        public Guid Id { get; private set; }

        public bool IsCancelled { get; private set; }

        public bool IsUploading { get; private set; }

        /// <summary>
        /// Throws if the logic dispatcher is not registered. Each instance gets its own Id, service
        /// client and message converter.
        /// </summary>
        public Uploader(NetworkConfiguration config)
        {
            this.Id = Guid.NewGuid();
            this.address = config.Address;
            this.port = config.Port;
            this.client = new UploadService(config.Address, config.Port, config.Mac, AuthService.Instance);
            this.IsUploading = false;
            this.IsCancelled = false;

            try
            {
                this.logicDispatcher = SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                throw new Exception("The logic dispatcher has not been registered.");
            }
            
            this.uploaderExceptionMessageConverter = new UploaderExceptionMessageConverter();
        }

        /// <summary>
        /// Cancel a current upload.
        /// </summary>
        public void CancelUpload()
        {
            // With no upload running, the cancelled event is raised at once and the flag stays
            // unset.
            if (!this.IsUploading)
            {
                this.RaiseUploadCancelledEvent(EventArgs.Empty);
                return;
            }

            // The flag is set before the client is cancelled so the running task reports
            // cancellation instead of failure.
            this.IsCancelled = true;
            this.client.Cancel();
        }

        /// <summary>
        /// Upload a firmware file to the panel
        /// </summary>
        /// <param name="file">Tar file to upload</param>
        public void UploadFirmware(string file)
        {
            // Firmware goes through the same path as content, as a one-file list.
            var files = new[] { file };
            this.UploadFilesToDirectory(files, (u, f) => u.UploadFirmware(f));
        }

        /// <summary>
        /// Uploads a set of tar files to the panel.
        /// Expected files look is
        /// content01.tar.gz
        /// content02.zip
        /// </summary>
        /// <param name="files">Set of files to upload</param>
        public void UploadContent(string[] files)
        {
            this.UploadFilesToDirectory(files, (u, s) => u.UploadContent(s));
        }

        /// <summary>
        /// Work horse of the class that contains the common points between upload and download
        /// </summary>
        /// <param name="action">Point at which the files are actually uploaded</param>
        /// <param name="files">Set of files to upload</param>
        private void UploadFilesToDirectory(string[] files, Func<UploadService, string, Task> action)
        {
            ProgressEventArgs progressEvent = new ProgressEventArgs
            {
                Address = this.address,
                Port = this.port,
                PercentageCompleted = 0
            };
            this.RaiseProgressUpdateEvent(progressEvent);

            // The flag is set before the task is queued, so a cancel that comes before the task
            // runs still reaches it.
            IsUploading = true;

            // The task is not awaited. Results arrive only through events on the logic dispatcher.
            Task.Factory.StartNew(async () =>
            {
                CompletedEventArgs completedEvent;
                EventHandler<Services.Web.ProgressEventArgs> onProgress = null;

                try
                {
                    #region position calculations
                    // The total is summed from file sizes before anything is sent. A missing file
                    // throws here, inside the try, so it is reported as a failed upload.
                    var totalBytesToTransfer = files.Select(file => new FileInfo(file))
                                                .Select(info => info.Length)
                                                .Sum();

                    var totalBytesTransferred = 0L;

                    // Progress is raised only when the fraction (0 to 1) reaches this threshold,
                    // which then rises by 0.001. Because it rises one step per raise, after a jump
                    // (for example from 0 to 0.5) the events that follow are raised until it
                    // catches up.
                    var percentageNeeded = 0.0;
                    onProgress = (s, e) =>
                        {
                            // A zero total (no files, or only empty ones) reports 0 instead of
                            // dividing by zero. For files of 500 and 1500 bytes, 750 bytes into
                            // the second gives (500 + 750) / 2000 = 0.625.
                            var percentageComplete = totalBytesToTransfer == 0
                                                         ? 0
                                                         : ((double)(totalBytesTransferred + e.BytesTransferred) / totalBytesToTransfer);

                            if (percentageComplete < percentageNeeded)
                            {
                                return;
                            }

                            var progress = new ProgressEventArgs
                                               {
                                                   Address = this.address,
                                                   Port = this.port,
                                                   PercentageCompleted = percentageComplete
                                               };
                            this.RaiseProgressUpdateEvent(progress);
                            percentageNeeded += .001;
                        };
                    this.client.Progress += onProgress;
                    #endregion

                    foreach (var file in files)
                    {
                        await action(this.client, file);
                        // The total moves on by each finished file's size, so e.BytesTransferred
                        // is treated as a count within the current file.
                        totalBytesTransferred += new FileInfo(file).Length;

                        // Cancellation is checked only between files. The remaining files are
                        // skipped by throwing into catch and finally.
                        if (IsCancelled)
                        {
                            throw new Exception("Cancelled upload.");
                        }
                    }

                    completedEvent = new CompletedEventArgs
                                     {
                                         Address = this.address,
                                         Port = this.port
                                     };

                    this.RaiseUploadCompletedEvent(completedEvent);
                }
                catch (Exception ex)
                {
                    // A cancelled run raises no failed event. The cancelled event is raised from
                    // finally instead.
                    if (!IsCancelled)
                    {
                        var args = new FailedEventArgs
                        {
                            Host = this.address,
                            Port = this.port,
                            Exception = ex
                        };

                        this.RaiseUploadFailedEvent(args);
                    }
                }
                finally
                {
                    if (IsCancelled)
                    {
                        this.RaiseUploadCancelledEvent(EventArgs.Empty);
                    }

                    // The progress handler is removed and both flags are reset after every run,
                    // so the instance can start another upload.
                    this.client.Progress -= onProgress;
                    IsCancelled = false;
                    this.IsUploading = false;
                }
            });
        }

        /// <summary>
        /// Raises the <see cref="UploadProgressUpdate"/> event.
        /// </summary>
        private void RaiseProgressUpdateEvent(ProgressEventArgs e)
        {
            var handler = this.UploadProgressUpdate;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Raises the <see cref="UploadCompleted"/> event.
        /// </summary>
        private void RaiseUploadCompletedEvent(CompletedEventArgs e)
        {
            var handler = this.UploadCompleted;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Raises the <see cref="UploadFailed"/> event.
        /// </summary>
        private void RaiseUploadFailedEvent(FailedEventArgs e)
        {
            // The message is converted before the subscriber check, so the args are rewritten even
            // when no handler is attached.
            uploaderExceptionMessageConverter.Convert(e);
            var handler = this.UploadFailed;

            if (handler != null)
            {
                this.logicDispatcher.BeginInvoke(() =>
                {
                    handler(this, e);
                });
            }
        }

        /// <summary>
        /// Raises the <see cref="UploadCancelled"/> event.
        /// </summary>
        private void RaiseUploadCancelledEvent(EventArgs e)
        {
            var handler = this.UploadCancelled;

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
