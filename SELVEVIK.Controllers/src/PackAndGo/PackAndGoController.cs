/*
 * Packs content files, the top-level files of output folders, and in-memory project and surface
 * bytes into one Zip64 archive, reporting each stage through events. Callers first call
 * CreatePackage, which opens the archive file and clears the queues, then add sources and a
 * project name, then call SavePackage. While SavePackage copies each source stream into the
 * archive, a one-second timer on another thread reads the shared current stream and the byte
 * counters to compute progress. Cancel closes that shared stream so the copy throws, and the
 * failure path deletes the partial archive.
 */
namespace SELVEVIK.Controllers.PackAndGo
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Timers;
    using ICSharpCode.SharpZipLib.Zip;
    using Data;
    using Monitor = System.Threading.Monitor;

    public class PackAndGoController : IPackAndGoController, IDisposable
    {
        /// <summary>
        /// StartingPacking is raised by CreatePackage rather than SavePackage; ProgressPacking can
        /// be raised on a timer thread, the others on the thread running SavePackage.
        /// </summary>
        public event EventHandler StartingPacking;

        public event EventHandler FinishedPacking;

        public event EventHandler<ProgressPackingEventArgs> ProgressPacking;

        public event EventHandler CancelledPacking;

        public event EventHandler<FailedPackingEventArgs> FailedPacking;

        /// <summary>
        /// Top folder of every entry name; CreatePackage does not reset it, so a name set by
        /// SetProjectName carries over to later packages.
        /// </summary>
        private string projectName = "ProjectName";
        /// <summary>
        /// Archive path kept so the failure path can delete the partial file.
        /// </summary>
        private string fileName;

        private List<FileInfo> filesToAdd;
        private List<DirectoryInfo> foldersToAdd;
        /// <summary>
        /// CreatePackage resets both byte arrays to empty, so if one is never added the archive
        /// still gets a zero-length entry for it.
        /// </summary>
        private byte[] projectFile;
        private string projectFileName;
        private byte[] surfaceFile;
        private string surfaceFileName;
        private ZipOutputStream zipOutputStream;
        /// <summary>
        /// Stream being copied at this moment; SavePackage, the progress timer and Cancel all use
        /// it.
        /// </summary>
        private Stream currentSourceFileStream;
        private readonly Timer progressCalculationTimer;
        /// <summary>
        /// Separate locks for the two counters the timer thread reads, since a long is not
        /// guaranteed to be read atomically on 32-bit platforms.
        /// </summary>
        private readonly object totalBytesToProcessLocker = new object();
        private readonly object progressLocker = new object();
        private long totalBytesToProcess;
        private long baseBytesProcessed;

        private bool IsPacking { get; set; }

        private bool IsCancelled { get; set; }

        /// <summary>
        /// Total size of all queued sources, computed at the start of SavePackage and used as the
        /// progress denominator.
        /// </summary>
        protected long TotalBytesToProcess
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    // Entering with lockTaken lets the finally block release the lock only when it
                    // was actually acquired.
                    Monitor.Enter(this.totalBytesToProcessLocker, ref lockTaken);
                    return this.totalBytesToProcess;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.totalBytesToProcessLocker);
                    }
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.totalBytesToProcessLocker, ref lockTaken);
                    this.totalBytesToProcess = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.totalBytesToProcessLocker);
                    }
                }
            }
        }

        /// <summary>
        /// Bytes of sources whose copy has finished; the timer adds the current stream's position
        /// to this.
        /// </summary>
        protected long BaseBytesProcessed
        {
            get
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.progressLocker, ref lockTaken);
                    return this.baseBytesProcessed;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.progressLocker);
                    }
                }
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(this.progressLocker, ref lockTaken);
                    this.baseBytesProcessed = value;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.progressLocker);
                    }
                }
            }
        }

        public PackAndGoController()
        {
            this.filesToAdd = new List<FileInfo>();
            this.foldersToAdd = new List<DirectoryInfo>();
            this.IsCancelled = false;
            // Fires every 1000 ms once SavePackage starts it; with no synchronizing object,
            // Elapsed runs on a thread-pool thread.
            this.progressCalculationTimer = new Timer(1000.0);
            this.progressCalculationTimer.Elapsed += this.OnProgressTimerElapsed;
        }

        /// <summary>
        /// Progress is (finished bytes + position in current source) / total; for example, a total
        /// of 1000, 400 finished and position 100 gives 0.5.
        /// </summary>
        private void OnProgressTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stays null until the first source is opened, so no progress is reported before
            // copying starts.
            if (this.currentSourceFileStream == null)
            {
                return;
            }
            // The packing thread or Cancel can close the stream between the null check and the
            // Position read, which throws; the catch skips that tick.
            try
            {
                var progress = (BaseBytesProcessed + currentSourceFileStream.Position) / (double)this.TotalBytesToProcess;
                RaiseProgressPackingEvent(new ProgressPackingEventArgs { Progress = progress });
            }
            catch
            { }
        }

        /// <summary>
        /// Opens the archive file at once and clears the file and folder queues, so sources added
        /// before this call are dropped; call it before the Add methods and SavePackage.
        /// </summary>
        public void CreatePackage(string packageFile, bool compress = true)
        {
            RaiseStartingPackingEvent(EventArgs.Empty);

            this.filesToAdd = new List<FileInfo>();
            this.foldersToAdd = new List<DirectoryInfo>();
            this.fileName = packageFile;
            this.projectFile = new byte[0];
            this.surfaceFile = new byte[0];
            // With IsStreamOwner set, closing the zip stream also closes the underlying file
            // stream.
            this.zipOutputStream = new ZipOutputStream(File.Create(packageFile))
            {
                IsStreamOwner = true
            };
            // Level 3 is light deflate compression; level 0 stores entries uncompressed.
            this.zipOutputStream.SetLevel(compress ? 3 : 0);
            // Zip64 is forced on so that entries and archives over 4 GB can be written.
            this.zipOutputStream.UseZip64 = UseZip64.On;
            this.zipOutputStream.SetComment("Zentevik SELVEVIK Project Package");
        }

        /// <summary>
        /// Writes in a fixed order: content files, then output-folder files, then the project file,
        /// then the surface file. It closes the archive at the end, so another save needs a new
        /// CreatePackage.
        /// </summary>
        public void SavePackage()
        {
            try
            {
                // Cancel does nothing unless this flag is true.
                IsPacking = true;

                // determine total number of bytes to process
                TotalBytesToProcess = this.projectFile.Length + this.surfaceFile.Length;
                foreach (var file in this.filesToAdd)
                {
                    TotalBytesToProcess += file.Length;
                }
                foreach (var folder in this.foldersToAdd)
                {
                    // Every file of an output folder is packed, so every one counts toward the total.
                    var files = folder.GetFiles();
                    foreach (var file in files)
                    {
                        TotalBytesToProcess += file.Length;
                    }
                }

                // start progress timer
                this.progressCalculationTimer.Start();
                // The first tick comes a full second after Start, so this reset happens before any
                // progress read.
                BaseBytesProcessed = 0;

                foreach (var file in this.filesToAdd)
                {
                    var fileNameInZip = ZipEntry.CleanName(file.Name);
                    var zipFilePath = Path.Combine(this.projectName, "Content");
                    zipFilePath = Path.Combine(zipFilePath, fileNameInZip);
                    var fileEntry = new ZipEntry(ZipEntry.CleanName(zipFilePath))
                    {
                        DateTime = file.LastWriteTime,
                        Size = file.Length
                    };
                    this.zipOutputStream.PutNextEntry(fileEntry);

                    // Stored in the shared field so the timer can read its position and Cancel can
                    // close it in mid-copy.
                    this.currentSourceFileStream = File.OpenRead(file.FullName);
                    this.currentSourceFileStream.CopyTo(this.zipOutputStream);
                    this.currentSourceFileStream.Close();
                    this.zipOutputStream.CloseEntry();
                    // Added only after the copy completes; during the copy the timer uses the
                    // stream position instead.
                    BaseBytesProcessed += file.Length;
                }

                foreach (var directory in this.foldersToAdd)
                {
                    // GetFiles without options lists only the folder's own files, so subfolders
                    // are skipped, matching the total computed above.
                    var files = directory.GetFiles();
                    foreach (var file in files)
                    {
                        var fileNameInZip = ZipEntry.CleanName(file.Name);
                        // Entries go under the folder's last name; D:\out\Renders\a.png with
                        // project "Show" becomes Show/Renders/a.png.
                        var zipFilePath = Path.Combine(this.projectName, directory.Name);
                        zipFilePath = Path.Combine(zipFilePath, fileNameInZip);
                        var fileEntry = new ZipEntry(ZipEntry.CleanName(zipFilePath))
                        {
                            DateTime = file.LastWriteTime,
                            Size = file.Length
                        };
                        this.zipOutputStream.PutNextEntry(fileEntry);

                        this.currentSourceFileStream = File.OpenRead(file.FullName);
                        this.currentSourceFileStream.CopyTo(this.zipOutputStream);
                        this.currentSourceFileStream.Close();
                        this.zipOutputStream.CloseEntry();
                        BaseBytesProcessed += file.Length;
                    }
                }

                // The project bytes become <projectFileName>.lcp directly under the top folder,
                // timestamped now because they have no file on disk.
                var projectFileNameInZip = ZipEntry.CleanName(this.projectFileName + ".lcp");
                var projectFileEntry = new ZipEntry(ZipEntry.CleanName(Path.Combine(this.projectName, projectFileNameInZip)))
                {
                    DateTime = DateTime.Now,
                    Size = this.projectFile.Length
                };
                this.zipOutputStream.PutNextEntry(projectFileEntry);

                // Wrapped in a MemoryStream so the timer and Cancel handle it like a file stream.
                this.currentSourceFileStream = new MemoryStream(this.projectFile);
                this.currentSourceFileStream.CopyTo(this.zipOutputStream);
                this.currentSourceFileStream.Close();
                this.zipOutputStream.CloseEntry();
                BaseBytesProcessed += this.projectFile.Length;

                // The surface bytes become <surfaceFileName>.lsc beside the project file.
                var surfaceFileNameInZip = ZipEntry.CleanName(this.surfaceFileName + ".lsc");
                var surfaceFileEntry = new ZipEntry(ZipEntry.CleanName(Path.Combine(this.projectName, surfaceFileNameInZip)))
                {
                    DateTime = DateTime.Now,
                    Size = this.surfaceFile.Length
                };
                this.zipOutputStream.PutNextEntry(surfaceFileEntry);

                this.currentSourceFileStream = new MemoryStream(this.surfaceFile);
                this.currentSourceFileStream.CopyTo(this.zipOutputStream);
                this.currentSourceFileStream.Close();
                this.zipOutputStream.CloseEntry();
                BaseBytesProcessed += this.surfaceFile.Length;

                // Closing writes the archive's central directory and, through IsStreamOwner,
                // closes the file.
                this.zipOutputStream.Close();

                // Reports 1.0 explicitly, since the timer may not tick again after the last copy.
                RaiseProgressPackingEvent(new ProgressPackingEventArgs { Progress = 1.0 });
                RaiseFinishedPackingEvent(EventArgs.Empty);
            }
            catch (Exception exception)
            {
                // Every failure lands here, including the one Cancel causes. The source stream of
                // the failed copy and the partial archive are closed, then the archive is deleted.
                this.currentSourceFileStream?.Close();
                // Closing the broken archive can throw in turn; the finally block still deletes
                // the file and raises an event.
                try
                {
                    this.zipOutputStream.Close();
                }
                finally
                {
                    try
                    {
                        // Delete errors are swallowed so that the cancelled or failed event is
                        // still raised.
                        File.Delete(this.fileName);
                    }
                    catch
                    {
                        // do nothing
                    }
                    // IsCancelled tells an exception caused by Cancel apart from a real error.
                    if (this.IsCancelled)
                    {
                        RaiseCancelledPackingEvent(EventArgs.Empty);
                    }
                    else
                    {
                        RaiseFailedPackingEvent(new FailedPackingEventArgs { Exception = exception });
                    }
                    // Cleared so a later save is not reported as cancelled.
                    this.IsCancelled = false;
                }
            }
            finally
            {
                // Runs after success, failure and cancellation alike.
                IsPacking = false;
                this.progressCalculationTimer.Stop();
            }
        }

        /// <summary>
        /// Appends only paths that exist, dropping missing ones without notice; a path given twice
        /// is packed twice, and a null list throws.
        /// </summary>
        public void AddContentFiles(List<string> files)
        {
            var validFiles = files.Where(File.Exists);
            foreach (var file in validFiles)
            {
                this.filesToAdd.Add(new FileInfo(file));
            }
        }

        /// <summary>
        /// Appends existing folders; their files are listed only when SavePackage runs, so files
        /// placed there before saving are included.
        /// </summary>
        public void AddOutputFolders(List<string> folders)
        {
            var validFolders = folders.Where(Directory.Exists);
            foreach (var folder in validFolders)
            {
                this.foldersToAdd.Add(new DirectoryInfo(folder));
            }
        }

        /// <summary>
        /// Keeps the array reference itself; the name is given without extension, and ".lcp" is
        /// appended when saving.
        /// </summary>
        public void AddProjectFile(byte[] project, string name)
        {
            this.projectFile = project;
            this.projectFileName = name;
        }

        /// <summary>
        /// Keeps the array reference; ".lsc" is appended to the name when saving.
        /// </summary>
        public void AddSurfaceFile(byte[] surface, string name)
        {
            this.surfaceFile = surface;
            this.surfaceFileName = name;
        }

        /// <summary>
        /// A null or empty name falls back to the default "ProjectName".
        /// </summary>
        public void SetProjectName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "ProjectName";
            }
            this.projectName = name;
        }

        /// <summary>
        /// Closing the stream being copied makes the copy inside SavePackage throw; that catch sees
        /// IsCancelled and raises CancelledPacking instead of FailedPacking.
        /// </summary>
        public void Cancel()
        {
            if (!IsPacking)
            {
                return;
            }

            try
            {
                // Set before the stream is closed, so the exception the close triggers is already
                // seen as a cancellation.
                this.IsCancelled = true;
                this.currentSourceFileStream.Close();
            }
            catch
            {
                // ignore if already closed
            }
        }

        /// <summary>
        /// Unsubscribes, stops and disposes the timer without raising any event.
        /// </summary>
        public void Dispose()
        {
            this.progressCalculationTimer.Elapsed -= this.OnProgressTimerElapsed;
            this.progressCalculationTimer.Stop();
            this.progressCalculationTimer.Dispose();
            // A package created but not saved still holds its archive file open.
            this.zipOutputStream?.Close();
        }

        /// <summary>
        /// The handler is copied to a local so that an unsubscribe on another thread between the
        /// check and the call cannot cause a null invocation; handlers run synchronously on the
        /// raising thread.
        /// </summary>
        private void RaiseStartingPackingEvent(EventArgs e)
        {
            var handler = StartingPacking;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseFinishedPackingEvent(EventArgs e)
        {
            var handler = FinishedPacking;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseFailedPackingEvent(FailedPackingEventArgs e)
        {
            var handler = FailedPacking;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void RaiseCancelledPackingEvent(EventArgs e)
        {
            var handler = CancelledPacking;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called from the timer thread during copying and from SavePackage at the end, so
        /// subscribers can run on either thread.
        /// </summary>
        private void RaiseProgressPackingEvent(ProgressPackingEventArgs e)
        {
            var handler = ProgressPacking;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
