/*
 * Declares the project-level contract for saving, loading, creating, importing surfaces, exporting
 * surfaces, packing and uploading. Most operations are void methods. Their progress and outcome
 * are reported through events grouped as starting, finished, failed and sometimes cancelled or
 * progress, so a caller should subscribe before calling. Because the interface extends
 * IDisposable, whoever owns an instance is responsible for disposing it.
 */
using System;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Controllers.PackAndGo;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
    public interface IDataController : IDisposable
    {
        /// <summary>
        /// Both ask events carry a SaveWorkflowPackage, the same type that ExecuteSaveWorkflow
        /// accepts.
        /// </summary>
        event EventHandler<SaveWorkflowPackageEventArgs> AskForSaveWanted;
        event EventHandler<SaveWorkflowPackageEventArgs> AskForSaveLocation;

        event EventHandler ProjectSaving;
        event EventHandler ProjectSaved;
        event EventHandler<FailedSavingProjectEventArgs> FailedSavingProject;

        event EventHandler CloseApplication;
        event EventHandler ClosingApplication;

        event EventHandler LoadProjectAction;

        event EventHandler<ProjectChangedEventArgs> ProjectChanged;

        void ExecuteSaveWorkflow(SaveWorkflowPackage package);
        
        event EventHandler SurfaceExporting;
        event EventHandler SurfaceExported;
        event EventHandler<FailedExportingSurfaceEventArgs> FailedExportingSurface;

        void ExportSurface(string location, string name);

        event EventHandler PackAndGoAction;
        event EventHandler UploadAction;

        event EventHandler ProjectLoaded;
        event EventHandler ProjectLoading;
        event EventHandler<LoadingProjectFailedEventArgs> LoadingProjectFailed;

        event EventHandler ProjectCreating;
        event EventHandler ProjectCreated;

        event EventHandler SurfaceImporting;
        event EventHandler SurfaceImported;
        event EventHandler<ImportingSurfaceFailedEventArgs> ImportingSurfaceFailed;

        event EventHandler StartingPacking;
        event EventHandler FinishedPacking;
        event EventHandler CancelledPacking;
        event EventHandler<FailedPackingEventArgs> FailedPacking;
        event EventHandler<ProgressPackingEventArgs> ProgressPacking;

        event EventHandler<RecentProjectsChangedEventArgs> RecentProjectsChanged;

        void LoadProject(string projectFile);

        void ImportSurface(string surfaceFile);

        /// <summary>
        /// Both flags default to true. C# default values are compiled into each call site, so
        /// changing them here only reaches callers once they are recompiled.
        /// </summary>
        void PackAndGo(string filePath, string fileName, bool removeUnusedInventoryItems = true, bool compress = true);

        void CancelPacking();

        void CreateProject();

        bool IsProjectSaved { get; }

        string ProjectName { get; }

        string ProjectDirectory { get; }
    }
}
