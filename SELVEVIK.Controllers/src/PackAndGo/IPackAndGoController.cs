/*
 * Assembles a package file from project bytes, surface bytes, content files, output folders and a
 * project name. Start, progress, cancellation, failure and finish are reported through events
 * rather than return values.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.PackAndGo
{
    public interface IPackAndGoController : IDisposable
    {
        event EventHandler StartingPacking;
        event EventHandler FinishedPacking;
        event EventHandler<ProgressPackingEventArgs> ProgressPacking;
        event EventHandler CancelledPacking;
        event EventHandler<FailedPackingEventArgs> FailedPacking;

        /// <summary>
        /// The packageFile argument sets the target file; compression is on unless false is passed.
        /// </summary>
        void CreatePackage(string packageFile, bool compress = true);
        void SavePackage();
        void AddContentFiles(List<string> files);
        void AddOutputFolders(List<string> folders);
        void AddProjectFile(byte[] project, string name);
        void AddSurfaceFile(byte[] surface, string name);
        void SetProjectName(string name);

        void Cancel();
    }
}
