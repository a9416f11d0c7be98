using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SELVEVIK.Common;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
  public partial class DataController
  {
    #region Import surface

    /// <summary>
    ///   Importing the surface failed.
    /// </summary>
    public event EventHandler<ImportingSurfaceFailedEventArgs> ImportingSurfaceFailed;

    /// <summary>
    ///   The surface is imported.
    /// </summary>
    public event EventHandler SurfaceImported;

    /// <summary>
    ///   The surface is being imported.
    /// </summary>
    public event EventHandler SurfaceImporting;

    /// <summary>
    ///   Imports the surface from the specified surface file.
    /// </summary>
    /// <param name="surfaceFile">The surface file.</param>
    public void ImportSurface(string surfaceFile)
    {
      RaiseSurfaceImportingEvent(EventArgs.Empty);

      // A missing file returns before anything is replaced, leaving the current surface and its
      // undo history as they were.
      if (!File.Exists(surfaceFile))
      {
        RaiseImportingSurfaceFailedEvent(new ImportingSurfaceFailedEventArgs(surfaceFileDoesNotExistImportingMessage));
        return;
      }

      try
      {
        // Network data is imported before wall data here and in every other path that replaces the
        // surface; keep that order.
        var surfaceData = Deserialize<WallConfigurationProject>(surfaceFile);
        var wallData = new WallData {Wall = surfaceData.Wall, WallPanels = surfaceData.WallPanels};
        var networkData = new NetworkData {NetworkConfigurations = surfaceData.NetworkConfigurations};

        NetworkController.ImportNetworkData(networkData);
        WallController.ImportWallData(wallData);
        RaiseSurfaceImportedEvent(EventArgs.Empty);
      }
      catch (Exception)
      {
        // A file that cannot be read or applied replaces the whole surface with the default one,
        // so no partial import is kept.
        CreateDefaultSurface();
        RaiseImportingSurfaceFailedEvent(new ImportingSurfaceFailedEventArgs(corruptedSurfaceFileImportingMessage));
      }
      finally
      {
        // This runs both on success and on a corrupted file, making the resulting surface the new
        // undo root and clearing the surface history.
        CreateNewSurfaceMementoRoot();
      }
    }

    /// <summary>
    ///   Raises the <see cref="E:ImportingSurfaceFailed" /> event.
    /// </summary>
    /// <param name="e">The <see cref="ImportingSurfaceFailedEventArgs" /> instance containing the event data.</param>
    private void RaiseImportingSurfaceFailedEvent(ImportingSurfaceFailedEventArgs e)
    {
      EventHandler<ImportingSurfaceFailedEventArgs> handler = ImportingSurfaceFailed;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:SurfaceImported" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseSurfaceImportedEvent(EventArgs e)
    {
      EventHandler handler = SurfaceImported;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:SurfaceImporting" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseSurfaceImportingEvent(EventArgs e)
    {
      EventHandler handler = SurfaceImporting;
      handler?.Invoke(this, e);
    }

    #endregion

    #region Load project

    /// <summary>
    ///   Loading the project failed.
    /// </summary>
    public event EventHandler<LoadingProjectFailedEventArgs> LoadingProjectFailed;

    /// <summary>
    ///   The project is loaded.
    /// </summary>
    public event EventHandler ProjectLoaded;

    /// <summary>
    ///   The project is being loaded.
    /// </summary>
    public event EventHandler ProjectLoading;

    /// <summary>
    ///   Loads the project from the specified project file.
    /// </summary>
    /// <param name="projectFile">The project file.</param>
    /// <remarks>
    ///   When loading fails a new project is created.
    /// </remarks>
    public void LoadProject(string projectFile)
    {
      RaiseProjectLoadingEvent(EventArgs.Empty);

      // Every failure below is rethrown with one of the fixed user messages, so the outer catch
      // can pass ex.Message straight to LoadingProjectFailed.
      try
      {
        if (!File.Exists(projectFile))
        {
          throw new Exception(projectFileDoesNotExistMessage);
        }

        MediaManagerProject project;
        try
        {
          project = Deserialize<MediaManagerProject>(projectFile);
        }
        catch (Exception)
        {
          throw new Exception(corruptedProjectFileMessage);
        }

        // This must be set before the surface path is built, because ProjectDirectory is derived
        // from it. The surface file is looked up beside the project file, under the name stored
        // inside the project file.
        ProjectFileLocation = projectFile;

        var surfaceFile = Path.Combine(ProjectDirectory, project.WallFile);
        if (!File.Exists(surfaceFile))
        {
          throw new Exception(surfaceFileDoesNotExistMessage);
        }

        WallConfigurationProject surfaceData;
        try
        {
          surfaceData = Deserialize<WallConfigurationProject>(surfaceFile);
        }
        catch (Exception)
        {
          throw new Exception(corruptedSurfaceFileMessage);
        }

        try
        {
          var mediaData = new MediaData {Inventory = project.Inventory, Playlists = project.Playlists};

          // convert all relative paths into absolute paths and relink the playlist items
          foreach (var inventoryItem in mediaData.Inventory)
          {
            // The matching playlist items are collected before the inventory location is
            // rewritten. Matching compares the stored location text, so it would no longer find
            // them afterwards.
            var playlistItems = GetAllPlaylistItemsWhichUseTheInventoryItem(inventoryItem, mediaData.Playlists);
            // Stored locations are relative to the folder of the project file, which is the folder
            // StoreProjectFile wrote them against.
            inventoryItem.Location = GenerateAbsolutePath(Path.GetDirectoryName(projectFile), inventoryItem.Location);
            inventoryItem.UpdateMediaInformation();
            inventoryItem.UpdateThumbnail();

            foreach (var playlistItem in playlistItems)
            {
              // Each playlist item is pointed at this same inventory item instance and takes its
              // absolute location.
              playlistItem.InventoryItem = inventoryItem;
              playlistItem.Location = inventoryItem.Location;
            }
          }

          MediaController.ImportMediaData(mediaData);
          RenderController.ImportRenderSettings(project.RenderSettings);
          PreviewController.ImportWallOffsetData(new WallOffsetData {WallOffsets = project.WallOffsets});
          // A project file without a version yields an empty string rather than null.
          CreatedWithVersion = project.CreatedWithVersion ?? string.Empty;
        }
        catch (Exception)
        {
          throw new Exception(corruptedProjectFileMessage);
        }

        try
        {
          NetworkController.ImportNetworkData(new NetworkData {NetworkConfigurations = surfaceData.NetworkConfigurations});
          WallController.ImportWallData(new WallData {Wall = surfaceData.Wall, WallPanels = surfaceData.WallPanels});
        }
        catch (Exception)
        {
          throw new Exception(corruptedSurfaceFileMessage);
        }
      }
      catch (Exception ex)
      {
        // On any failure the replacement new project is not linked to the path that failed to
        // load.
        ProjectFileLocation = string.Empty;
        CreateProject();
        RaiseLoadingProjectFailedEvent(new LoadingProjectFailedEventArgs(ex.Message));
        return;
      }

      // This is only reached on success. Both undo histories are reset so undo cannot step back
      // into the previous project. The saved snapshot is taken after every import, so the freshly
      // loaded state counts as unchanged.
      CreateNewSurfaceMementoRoot();
      CreateNewPlaylistEditorMementoRoot();
      AddRecentProject(ProjectFileLocation);
      CreateBaseSavedDataContainer();
      CheckProjectChanged();
      RaiseProjectLoadedEvent(EventArgs.Empty);
    }

    /// <summary>
    ///   Raises the <see cref="E:LoadingProjectFailed" /> event.
    /// </summary>
    /// <param name="e">The <see cref="LoadingProjectFailedEventArgs" /> instance containing the event data.</param>
    private void RaiseLoadingProjectFailedEvent(LoadingProjectFailedEventArgs e)
    {
      EventHandler<LoadingProjectFailedEventArgs> handler = LoadingProjectFailed;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectLoaded" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseProjectLoadedEvent(EventArgs e)
    {
      EventHandler handler = ProjectLoaded;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectLoading" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseProjectLoadingEvent(EventArgs e)
    {
      EventHandler handler = ProjectLoading;
      handler?.Invoke(this, e);
    }

    #endregion

    #region Create project

    /// <summary>
    ///   Creates a new project.
    /// </summary>
    public void CreateProject()
    {
      RaiseProjectCreatingEvent(EventArgs.Empty);

      // Clearing the location marks the project as unsaved.
      projectFileLocation = string.Empty;

      RenderController.ImportRenderSettings(new RenderSettings());
      PreviewController.ImportWallOffsetData(new WallOffsetData());
      MediaController.ImportMediaData(GetNewProjectMediaData());
      CreateDefaultSurface();

      // The undo roots are set after all imports, so the new data is the first undo state.
      CreateNewSurfaceMementoRoot();
      CreateNewPlaylistEditorMementoRoot();
      // Creating a project also rereads the recent projects from disk.
      LoadRecentProjects();

      RaiseProjectCreatedEvent(EventArgs.Empty);

      // The snapshot is taken after ProjectCreated is raised, so changes made by its handlers
      // count as part of the unchanged new project.
      CreateBaseSavedDataContainer();
      CheckProjectChanged();
      CreatedWithVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
    }

    /// <summary>
    ///   Creates the default surface with one network configuration and one wall panel.
    /// </summary>
    private void CreateDefaultSurface()
    {
      // The default surface has exactly one network configuration and one wall panel. The player
      // name of that panel is the default prefix followed by 1.
      var networkData = new NetworkData();
      networkData.NetworkConfigurations.Add(new NetworkConfiguration {Address = Network.NetworkController.DefaultPlayerAddress});
      NetworkController.ImportNetworkData(networkData);

      var wallData = new WallData();
      wallData.WallPanels.Add(new WallPanel {PlayerName = string.Format("{0}{1}", WallPanel.DefaultPlayerNamePrefix, 1)});
      WallController.ImportWallData(wallData);
    }

    /// <summary>
    ///   Gets the media data of a new project, containing the sample videos and one playlist.
    /// </summary>
    /// <returns>The media data.</returns>
    private static MediaData GetNewProjectMediaData()
    {
      var mediaData = new MediaData();

      try
      {
        var commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var contentManagerFolder = Path.Combine(commonApplicationDataFolder, @"Zentevik SELVEVIK\Content Manager");

        if (!string.IsNullOrEmpty(contentManagerFolder))
        {
          var samplesFolder = Path.Combine(contentManagerFolder, "Samples");
          // Only top-level .wmv files in the Samples folder are added. Any error, including a
          // missing folder, leaves the inventory empty instead of failing project creation.
          var sampleFiles = Directory.GetFiles(samplesFolder, "*.wmv", SearchOption.TopDirectoryOnly);

          foreach (var sampleFile in sampleFiles)
          {
            var inventoryItem = new InventoryItem(sampleFile, null);
            inventoryItem.UpdateMediaInformation();
            inventoryItem.UpdateThumbnail();
            mediaData.Inventory.Add(inventoryItem);
          }
        }
      }
      catch (Exception)
      {
        // the samples are optional
      }

      // The single new playlist is selected, so a new project always has a selected playlist.
      mediaData.Playlists.Add(new Playlist(1));
      mediaData.SelectedPlaylist = mediaData.Playlists[0];

      return mediaData;
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectCreating" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseProjectCreatingEvent(EventArgs e)
    {
      EventHandler handler = ProjectCreating;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectCreated" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseProjectCreatedEvent(EventArgs e)
    {
      EventHandler handler = ProjectCreated;
      handler?.Invoke(this, e);
    }

    #endregion

    /// <summary>
    ///   A value describing the project file location of the saved project.
    /// </summary>
    public string ProjectFileLocation
    {
      get { return projectFileLocation; }
      private set
      {
        projectFileLocation = value;
      }
    }

    /// <summary>
    ///   A value describing the project directory of the saved project.
    /// </summary>
    /// 
    /// <remarks>
    ///   Read-only. 
    /// </remarks>
    public string ProjectDirectory
    {
      get
      {
        // This is empty while the project is unsaved. A relative location is resolved against the
        // current working directory.
        if (!string.IsNullOrEmpty(ProjectFileLocation))
        {
          var fullProjectFileLocation = Path.GetFullPath(ProjectFileLocation);
          var directoryName = Path.GetDirectoryName(fullProjectFileLocation);

          return string.IsNullOrEmpty(directoryName)
            ? string.Empty
            : directoryName;
        }

        return string.Empty;
      }
    }

    /// <summary>
    ///   A value describing the project name of the saved project.
    /// </summary>
    /// 
    /// <remarks>
    ///   Read-only. 
    /// </remarks>
    public string ProjectName
    {
      get
      {
        // For example, "C:\Shows\Demo\Demo.lcp" gives "Demo". The name is empty while the project
        // is unsaved.
        return (string.IsNullOrEmpty(ProjectFileLocation))
          ? string.Empty
          : Path.GetFileNameWithoutExtension(ProjectFileLocation);
      }
    }

    /// <summary>
    ///   Is the project already saved on disk.
    /// </summary>
    /// 
    /// <remarks>
    ///   Read-only. 
    /// </remarks>
    public bool IsProjectSaved
    {
      get { return !string.IsNullOrEmpty(projectFileLocation); }
    }

    /// <summary>
    ///   Is the project changed since it is saved.
    /// </summary>
    public bool IsProjectChanged
    {
      get { return isProjectChanged; }
      private set
      {
        // ProjectChanged is raised on every assignment, even when the value stays the same.
        isProjectChanged = value;
        RaiseProjectChangedEvent();
      }
    }

    /// <summary>
    ///   The CM version the project was created with.
    /// </summary>
    /// 
    /// <remarks>
    ///   Flat message.
    /// </remarks>
    public string CreatedWithVersion { get; set; }

    /// <summary>
    ///   Should the user will be asked about his/her save wishes?
    /// </summary>
    public event EventHandler<SaveWorkflowPackageEventArgs> AskForSaveWanted;

    /// <summary>
    ///   Should the user be asked for a save location?
    /// </summary>
    public event EventHandler<SaveWorkflowPackageEventArgs> AskForSaveLocation;

    /// <summary>
    ///   The project is being saved.
    /// </summary>
    /// 
    /// <remarks>
    ///   This event is fired when the project is saving.
    /// </remarks>
    public event EventHandler ProjectSaving;

    /// <summary>
    ///   The project was saved successfully.
    /// </summary>
    /// 
    /// <remarks>
    ///   This event is fired when the project is done saving.
    /// </remarks>
    public event EventHandler ProjectSaved;

    /// <summary>
    ///   The project is failed to save.
    /// </summary>
    /// 
    /// <remarks>
    ///   This event is fired when the project fails to save.
    /// </remarks>
    public event EventHandler<FailedSavingProjectEventArgs> FailedSavingProject;

    /// <summary>
    ///   Called when the application should be closed.
    /// </summary>
    public event EventHandler CloseApplication;

    /// <summary>
    ///   The application is closing.
    /// </summary>
    public event EventHandler ClosingApplication;

    /// <summary>
    ///   Load a project/content package after confirming saving.
    /// </summary>
    public event EventHandler LoadProjectAction;

    /// <summary>
    ///   Start packaging a content package after confirming saving.
    /// </summary>
    public event EventHandler PackAndGoAction;

    /// <summary>
    ///   Start uploading after confirming saving.
    /// </summary>
    public event EventHandler UploadAction;

    /// <summary>
    ///   Called when the project has changed on the PM.
    /// </summary>
    public event EventHandler<ProjectChangedEventArgs> ProjectChanged;

    /// <summary>
    ///   The surface is exporting.
    /// </summary>
    /// 
    /// <remarks>
    ///   This event is fired when the surface is being exported.
    /// </remarks>
    public event EventHandler SurfaceExporting;

    /// <summary>
    ///   The surface is exported.
    /// </summary>
    /// 
    /// <remarks>
    ///   This event is fired when the surface is exported.
    /// </remarks>
    public event EventHandler SurfaceExported;

    /// <summary>
    ///   Failed exporting the surface.
    /// </summary>
    /// 
    /// <remarks>
    ///   This event is fired when the export fails.
    /// </remarks>
    public event EventHandler<FailedExportingSurfaceEventArgs> FailedExportingSurface;

    /// <summary>
    ///   A project is about to be created.
    /// </summary>
    public event EventHandler ProjectCreating;

    /// <summary>
    ///   A new project is created.
    /// </summary>
    /// <remarks>
    ///   this event is fired when the project is created
    /// </remarks>
    public event EventHandler ProjectCreated;

    /// <summary>
    ///   Executes a <see cref="Models.SaveWorkflowPackage" /> and performs its belonging actions.
    /// </summary>
    /// <param name="package">The (finished) package.</param>
    public void ExecuteSaveWorkflow(SaveWorkflowPackage package)
    {
      // The shortcuts below apply only when nothing has changed since the last save, load or new
      // project.
      if (!IsProjectChanged)
      {
        // if the project has not changed but also does not exist anymore, stop treating the lost project as a saved file
        if (!IsProjectChanged && IsProjectSaved && !File.Exists(ProjectFileLocation))
        {
          // An unsaved project has an empty location and goes to the last branch instead.
          // Clearing the location makes IsProjectSaved false, and the method continues to the
          // save question instead of returning. A wanted save will therefore ask for a new
          // location.
          ProjectFileLocation = string.Empty;
          //                                               ^^^^^^^^^^^^^
          //                                                Be careful, this is essential for it to work
        }

        // if the project is stored somewhere and it has not changed, 
        // and the save location is the current location, do nothing and go to execute finished action
        else if (IsProjectSaved)
        {
          // No new name, new location or location prompt was requested, so there is nothing to
          // write. The finished action runs as it would after a successful save.
          if (!package.SaveLocationRequired && string.IsNullOrEmpty(package.Location) && string.IsNullOrEmpty(package.Name))
          {
            ExecuteFinishedAction(package.FinishedAction, true);
            return;
          }
        }

        // if the project has not been saved, and the finished actions is not contradicting
        // (ie asking to save and skip saving) execute the finished action
        else if (!IsProjectSaved)
        {
          if (package.FinishedAction == SaveWorkflowPackage.Action.Load ||
              package.FinishedAction == SaveWorkflowPackage.Action.New ||
              package.FinishedAction == SaveWorkflowPackage.Action.Close ||
              package.FinishedAction == SaveWorkflowPackage.Action.OpenDefault)
          {
            ExecuteFinishedAction(package.FinishedAction, true);
            return;
          }
        }
      }

      // if the save wanted was not defined yet, ask the save wanted
      if (!package.SaveWanted.HasValue)
      {
        // The handlers receive a copy, so the package passed in here is not changed by the answer.
        // Nothing is saved in this call.
        RaiseAskForSaveWantedEvent(new SaveWorkflowPackageEventArgs {Package = (SaveWorkflowPackage) package.Clone()});
        return;
      }

      // if the save is not wanted, then skip the save procedure
      if (!package.SaveWanted.Value)
      {
        // Without a save, Render, PackAndGo and Upload do nothing, while Close, Load, New and
        // OpenDefault still run.
        ExecuteFinishedAction(package.FinishedAction, package.SaveWanted.Value);
        return;
      }

      // if a save location is required, then ask it
      if (package.SaveLocationRequired)
      {
        RaiseAskForSaveLocationEvent(new SaveWorkflowPackageEventArgs {Package = (SaveWorkflowPackage) package.Clone()});
        return;
      }

      // if it is set, take that name and location, else, if a project is opened 
      // take the name and location of the project

      string locationOfSave = package.Location ?? string.Empty;
      var nameOfSave = package.Name ?? string.Empty;

      // If either the name or the location is missing, both are taken from the open project. With
      // no open project, the user is asked instead.
      if (string.IsNullOrEmpty(locationOfSave) || string.IsNullOrEmpty(nameOfSave))
      {
        // if no location, then ask for one
        if (string.IsNullOrEmpty(ProjectFileLocation))
        {
          RaiseAskForSaveLocationEvent(new SaveWorkflowPackageEventArgs {Package = (SaveWorkflowPackage) package.Clone()});
          return;
        }
      }

      if (string.IsNullOrEmpty(locationOfSave) || string.IsNullOrEmpty(nameOfSave))
      {
        if (!string.IsNullOrEmpty(ProjectFileLocation))
        {
          nameOfSave = ProjectName;

          // Projects are stored as location\name\name.lcp, so the location is the folder above the
          // project folder. For "C:\Shows\Demo\Demo.lcp" the name is "Demo" and the location is
          // "C:\Shows".
          locationOfSave = Directory.GetParent(ProjectDirectory).ToString();
        }
      }

      // save the project in the chosen location with the chosen name
      RaiseProjectSavingEvent(EventArgs.Empty);

      // SaveProject raises FailedSavingProject itself. On failure the project location, snapshot
      // and recent list stay as they were, and the finished action is dropped.
      var wasSaved = SaveProject(locationOfSave, nameOfSave);

      // if save failed, stop here
      if (!wasSaved)
      {
        return;
      }

      // This follows the layout SaveProject writes: "C:\Shows" and "Demo" give
      // "C:\Shows\Demo\Demo.lcp". It is set only after a successful write, and the fresh snapshot
      // then makes the saved state count as unchanged.
      ProjectFileLocation = Path.Combine(Path.Combine(locationOfSave, nameOfSave), nameOfSave + ProjectExtension);
      CreateBaseSavedDataContainer();
      CheckProjectChanged();

      // add the project to the recent projects
      AddRecentProject(ProjectFileLocation);
      RaiseProjectSavedEvent(EventArgs.Empty);

      ExecuteFinishedAction(package.FinishedAction, package.SaveWanted.Value);
    }

    /// <summary>
    ///   Exports a surface file to the specified location with the specified name.
    /// </summary>
    /// <param name="location">The location.</param>
    /// <param name="name">The name.</param>
    public void ExportSurface(string location, string name)
    {
      RaiseSurfaceExportingEvent(EventArgs.Empty);

      #region save surface file

      try
      {
        // Only the surface file is written, as name plus .lsc directly in the given location and
        // without a project subfolder. The project's own location and change state are not
        // touched.
        if (!Directory.Exists(location))
        {
          Directory.CreateDirectory(location);
        }
        StoreSurfaceFile(location, name);
      }
      catch (Exception ex)
      {
        RaiseFailedExportingSurfaceEvent(new FailedExportingSurfaceEventArgs {Exception = ex});
        return;
      }

      #endregion

      RaiseSurfaceExportedEvent(EventArgs.Empty);
    }

    /// <summary>
    ///   Checks whether the project has changed.
    /// </summary>
    /// <remarks>
    ///   A project has changed when the saved data container differs from the current data container.
    /// </remarks>
    public void CheckProjectChanged()
    {
      // The current live objects are compared against the clones taken at the last save, load or
      // new project.
      var savedDataContainer = new SavedDataContainer
      {
        MediaData = MediaData,
        NetworkData = NetworkData,
        WallData = WallData,
        WallOffsetData = WallOffsetData,
        RenderSettings = RenderSettings, //added renderdata
      };

      IsProjectChanged = (baseSavedDataContainer != savedDataContainer);
    }

    #region Save

    /// <summary>
    ///   Saves the project to the specified location with the specified name.
    /// </summary>
    /// <param name="location">
    ///   The location: the root containing the new project folder e.g.
    ///   "c:/program files/Zentevik SELVEVIK/Content Manager/Content/".
    /// </param>
    /// <param name="name">The project name.</param>
    /// <returns>Whether the data was succesfully saved.</returns>
    private bool SaveProject(string location, string name)
    {
      // if the argument are not valid, raise an error
      if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(location))
      {
        // Names and locations made only of whitespace are rejected as well.
        RaiseFailedSavingProjectEvent(new FailedSavingProjectEventArgs {Exception = new ArgumentException("The location or the project name is invalid.")});
        return false;
      }

      #region try saving the project

      try
      {
        // A project lives in its own folder under the location, holding name.lcp, name.lsc and a
        // Content folder. CreateDirectory leaves folders that already exist in place.
        var projectDirectory = Path.Combine(location, name);

        // if the folder does not exists yet, create it
        if (!Directory.Exists(projectDirectory))
        {
          Directory.CreateDirectory(projectDirectory);
        }

        //directory for "Content" folder
        Directory.CreateDirectory(Path.Combine(projectDirectory, ContentDirectory));

        // The project file is written before the surface file. An exception from either is
        // reported through FailedSavingProject.
        StoreProjectFile(projectDirectory, name);

        StoreSurfaceFile(projectDirectory, name);
      }
      catch (Exception ex)
      {
        RaiseFailedSavingProjectEvent(new FailedSavingProjectEventArgs {Exception = ex});
        return false;
      }

      #endregion

      return true;
    }

    /// <summary>
    ///   Stores the project.
    /// </summary>
    /// <param name="projectDirectory">The project directory: the location + "/" + the name.</param>
    /// <param name="projectName">Name of the project.</param>
    private void StoreProjectFile(string projectDirectory, string projectName)
    {
      // File.Create overwrites an existing project file of the same name.
      using (FileStream stream = File.Create(Path.Combine(projectDirectory, projectName + ProjectExtension)))
      {
        SerializeProject(stream, projectName, location => GenerateRelativePath(projectDirectory, location));
      }
    }

    /// <summary>
    ///   Serializes the project, with each media location converted by <paramref name="convertLocation" />.
    /// </summary>
    private void SerializeProject(Stream serializationDestination, string projectName, Func<string, string> convertLocation)
    {
      // A clone is used because locations are rewritten to relative paths below, while the live
      // media data keeps its absolute paths. Empty playlists are left out of the file, so they are
      // gone after reloading.
      var projectData = (MediaData) MediaController.MediaData.Clone();

      // serialize
      var project = new MediaManagerProject
      {
        CreatedWithVersion = CreatedWithVersion,
        ModifiedWithVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(4),
        Inventory = projectData.Inventory,
        Playlists = projectData.Playlists
                               .Where(p => p.Items.Any()) // ignore all empty playlists
                               .ToList(),
        WallOffsets = PreviewController.WallOffsetData.WallOffsets,
        WallFile = projectName + SurfaceExtension,
        RenderSettings = RenderController.RenderSettings,
      };

      // convert all absolute paths into the paths the written file holds
      foreach (var inventoryItem in project.Inventory)
      {
        inventoryItem.Location = convertLocation(inventoryItem.Location);
      }

      // convert all absolute paths into the paths the written file holds
      foreach (var playListItem in project.Playlists.SelectMany(playLists => playLists.Items))
      {
        playListItem.Location = convertLocation(playListItem.Location);
      }

      Serialize(project, serializationDestination);
    }

    /// <summary>
    ///   Stores the surface file.
    /// </summary>
    /// <param name="projectDirectory">The project directory.</param>
    /// <param name="projectName">Name of the project.</param>
    private void StoreSurfaceFile(string projectDirectory, string projectName)
    {
      // File.Create overwrites an existing surface file of the same name.
      using (FileStream stream = File.Create(Path.Combine(projectDirectory, projectName + SurfaceExtension)))
      {
        SerializeSurface(stream);
      }
    }

    /// <summary>
    /// Serializes the surface.
    /// </summary>
    /// <param name="serializationDestination">The serialization destination.</param>
    private void SerializeSurface(Stream serializationDestination)
    {
      var surfaceData = new WallConfigurationProject
      {
        // Only clone the network configurations with wallpanels, otherwise its ID differs.
        NetworkConfigurations = NetworkData.NetworkConfigurations.Where(n => n.IsAssigned).Clone(),
        Wall = WallData.Wall,
        WallPanels = WallData.WallPanels
      };
      Serialize(surfaceData, serializationDestination);
    }

    /// <summary>
    ///   Creates the base saved data container.
    /// </summary>
    /// <remarks>
    ///   The base data container at the moment of saving which can be compared to the current data container
    ///   to know whether a project has changed.
    /// </remarks>
    private void CreateBaseSavedDataContainer()
    {
      // the cloning is really necessary here (so the base container changes only when hitting save)
      baseSavedDataContainer =
        new SavedDataContainer
        {
          MediaData = (MediaData) MediaData.Clone(),
          NetworkData = (NetworkData) NetworkData.Clone(),
          WallData = (WallData) WallData.Clone(),
          WallOffsetData = (WallOffsetData) WallOffsetData.Clone(),
          RenderSettings = (RenderSettings) RenderSettings.Clone(),
        };
    }

    /// <summary>
    ///   Generates the relative path from a file to a common project location.
    /// </summary>
    /// <param name="projectLocation">The path of the project location to which the path must be relative.</param>
    /// <param name="location">The absolute path of the file in question.</param>
    /// <returns>The generated relative path.</returns>
    /// <remarks> 
    ///  During this process the current files location always gets priority,
    ///  only if it does not exist in the files location will the "AppData" location inside the 
    ///  project be used. This is done to be sensitive to when files are moved and the
    ///  project doesn't know about new file locations.
    /// </remarks>
    private static string GenerateRelativePath(string projectLocation, string location)
    {
      projectLocation = Path.GetFullPath(projectLocation);
      // The trailing backslash is required by MakeRelativeUri, because without it the last folder
      // is treated as a file name. For project "C:\Shows\Demo\" and file
      // "C:\Shows\Demo\Content\a.wmv" the result is "Content\a.wmv". Without the slash it would be
      // "Demo\Content\a.wmv".
      if (!projectLocation.EndsWith("\\"))
      {
        projectLocation += "\\";
      }

      // A location starting with ".." is already relative, as written by an earlier save, so it is
      // first resolved against the project location. Any other location is made absolute, and a
      // relative one is then resolved against the current working directory.
      location = location.StartsWith("..") ? GenerateAbsolutePath(projectLocation, location) : Path.GetFullPath(location);

      // this must be in agreement with the SELVEVIK.Players.ContentManager.ContentPlayer.Model ContentPlayer.GetCommonApplicationDataFolderLocation()
      var commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

      // Files under the common application data folder are stored with the %AppData% token, which
      // GenerateAbsolutePath expands again on load. For example, "<common data>\Samples\a.wmv" is
      // stored as "%AppData%\Samples\a.wmv".
      if (location.StartsWith(commonApplicationDataFolder))
      {
        return location.Replace(commonApplicationDataFolder, @"%AppData%");
      }

      // Transform the path to a Uri, which is an absolute path.
      var projectLocationUri = new Uri(projectLocation);
      var locationUri = new Uri(location);

      // Compare the projectLocation with the location, the result is a path from projectLocation to location.
      var locationRelativeUri = projectLocationUri.MakeRelativeUri(locationUri);

      // Unescape the uri to get the correct format of the path (unescape changes C%3A to C: for example).
      var relativePath = Uri.UnescapeDataString(locationRelativeUri.ToString());

      // Path separators must use backslashes instead of forward slashes.
      return relativePath.Replace('/', '\\');
    }

    /// <summary>
    ///   Executes the opening of a new session after a save or if the finished action is to create a new project.
    /// </summary>
    /// <param name="action">The finished action.</param>
    /// <param name="saveWanted">Was the save wanted?</param>
    private void ExecuteFinishedAction(SaveWorkflowPackage.Action action, bool saveWanted)
    {
      switch (action)
      {
        case SaveWorkflowPackage.Action.Close:
          // ClosingApplication is raised first. CloseApplication is queued behind the upload
          // cancellation and is raised only when the network controller reports
          // CancelledUploadingContent.
          RaiseClosingApplicationEvent();
          var actions = new Queue<Action>();
          actions.Enqueue(() =>
          {
            networkController.CancelledUploadingContent += (s, e) => actions.Dequeue().Invoke();
            networkController.CancelContentUpload();
          });
          actions.Enqueue(() => RaiseCloseApplicationEvent(EventArgs.Empty));
          actions.Dequeue().Invoke();
          break;
        case SaveWorkflowPackage.Action.Load:
          RaiseLoadActionEvent(EventArgs.Empty);
          break;
        case SaveWorkflowPackage.Action.Render:
          // Render, PackAndGo and Upload run only after a wanted save.
          if (saveWanted)
          {
            RenderController.StartRendering();
          }
          break;
        case SaveWorkflowPackage.Action.New:
          CreateProject();
          break;
        case SaveWorkflowPackage.Action.PackAndGo:
          if (saveWanted)
          {
            RaisePackAndGoActionEvent(EventArgs.Empty);
          }
          break;
        case SaveWorkflowPackage.Action.Upload:
          if (saveWanted)
          {
            RaiseUploadActionEvent(EventArgs.Empty);
          }
          break;
        case SaveWorkflowPackage.Action.OpenDefault:
          // The default project is default\default.lcp inside the application's common data
          // folder. If it is missing or unreadable, LoadProject falls back to a new project and
          // raises LoadingProjectFailed.
          var location = Path.Combine(Path.Combine(defaultProjectDirectory, defaultProjectName), defaultProjectName + ProjectExtension);
          LoadProject(location);
          break;
        case SaveWorkflowPackage.Action.Nothing:
          // Nothing
          break;
        default:
          break;
      }
    }

    #region raising events

    /// <summary>
    ///   Raises the <see cref="E:AskForSaveWantedEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="SaveWorkflowPackageEventArgs" /> instance containing the event data;
    ///   Used to hand over the message string and receive the users choice.
    /// </param>
    private void RaiseAskForSaveWantedEvent(SaveWorkflowPackageEventArgs e)
    {
      EventHandler<SaveWorkflowPackageEventArgs> handler = AskForSaveWanted;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:CloseApplicationEvent" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseCloseApplicationEvent(EventArgs e)
    {
      EventHandler handler = CloseApplication;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="E:ClosingApplicationEvent" /> event.
    /// </summary>
    private void RaiseClosingApplicationEvent()
    {
      EventHandler handler = ClosingApplication;
      handler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    ///   Raises the <see cref="E:LoadActionEvent" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseLoadActionEvent(EventArgs e)
    {
      EventHandler handler = LoadProjectAction;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:RaisePackAndGoAction" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaisePackAndGoActionEvent(EventArgs e)
    {
      EventHandler handler = PackAndGoAction;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:UploadActionEvent" /> event.
    /// </summary>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void RaiseUploadActionEvent(EventArgs e)
    {
      EventHandler handler = UploadAction;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:AskForSaveLocation" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="SaveWorkflowPackageEventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseAskForSaveLocationEvent(SaveWorkflowPackageEventArgs e)
    {
      EventHandler<SaveWorkflowPackageEventArgs> handler = AskForSaveLocation;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectSavingEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="System.EventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseProjectSavingEvent(EventArgs e)
    {
      EventHandler handler = ProjectSaving;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectSavedEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="System.EventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseProjectSavedEvent(EventArgs e)
    {
      EventHandler handler = ProjectSaved;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:FailedSavingProject" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="FailedSavingProjectEventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseFailedSavingProjectEvent(FailedSavingProjectEventArgs e)
    {
      EventHandler<FailedSavingProjectEventArgs> handler = FailedSavingProject;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:SurfaceExportingEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="System.EventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseSurfaceExportingEvent(EventArgs e)
    {
      EventHandler handler = SurfaceExporting;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:SurfaceExportedEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="System.EventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseSurfaceExportedEvent(EventArgs e)
    {
      EventHandler handler = SurfaceExported;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:FailedExportingSurfaceEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="FailedExportingSurfaceEventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseFailedExportingSurfaceEvent(FailedExportingSurfaceEventArgs e)
    {
      EventHandler<FailedExportingSurfaceEventArgs> handler = FailedExportingSurface;
      handler?.Invoke(this, e);
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectChangedEvent" /> event.
    /// </summary>
    private void RaiseProjectChangedEvent()
    {
      RaiseProjectChangedEvent(new ProjectChangedEventArgs {IsChanged = IsProjectChanged});
    }

    /// <summary>
    ///   Raises the <see cref="E:ProjectChangedEvent" /> event.
    /// </summary>
    /// <param name="e">
    ///   The <see cref="ProjectChangedEventArgs" /> instance containing the event data.
    /// </param>
    private void RaiseProjectChangedEvent(ProjectChangedEventArgs e)
    {
      EventHandler<ProjectChangedEventArgs> handler = ProjectChanged;
      handler?.Invoke(this, e);
    }

    #endregion

    #endregion

    #region registering recent projects

    /// <summary>
    /// The private list of recent projects
    /// </summary>
    private List<string> recentProjects;

    /// <summary>
    ///   Gets the location of the file containing the recent project names.
    /// </summary>
    public string RecentProjectsFileLocation
    {
      get
      {
        string recentProjectLocation = @"recentprojects.xml";
        if (commonApplicationDataFolder != null)
        {
          recentProjectLocation = Path.Combine(commonApplicationDataFolder, recentProjectLocation);
        }

        return string.IsNullOrEmpty(recentProjectLocation) ? null : recentProjectLocation;
      }
    }

    /// <summary>
    ///   Gets the locations of the recent projects.
    /// </summary>
    /// <value>The recent projects.</value>
    public List<string> RecentProjects
    {
      get { return recentProjects ?? (recentProjects = new List<string>()); }
      private set { recentProjects = value; }
    }

    /// <summary>
    ///   Adds the given project location to the list for registration to the recent projects.
    /// </summary>
    /// <param name="projectPath">The project path.</param>
    /// <remarks>
    ///   The application may only have 5 recent projects at the same time. The new project goes in first.
    /// </remarks>
    public void AddRecentProject(string projectPath)
    {
      if (string.IsNullOrEmpty(projectPath))
      {
        return;
      }

      // Removing first moves an existing entry to the front instead of duplicating it. The match
      // is exact text, so with A, B, C adding B gives B, A, C.
      RecentProjects.Remove(projectPath);
      RecentProjects.Insert(0, projectPath);

      // only 5 projects may be in the recent project at the same time
      const uint maxRecentProjects = 5;
      // Entries beyond five are dropped from the end, so the least recent ones go first.
      while (RecentProjects.Count > maxRecentProjects)
      {
        RecentProjects.RemoveAt(RecentProjects.Count - 1);
      }

      SaveRecentProjects();
      // Listeners receive a copy, so they cannot change the internal list.
      RaiseRecentProjectsChangedEvent(new RecentProjectsChangedEventArgs {RecentProjects = new List<string>(RecentProjects)});
    }

    /// <summary>
    ///   Saves the names of the recent projects to file at the recent projects file location.
    /// </summary>
    public void SaveRecentProjects()
    {
      // Write failures are ignored, and the list then lives only in memory until a later save
      // succeeds.
      try
      {
        // Store the recent files list
        using (FileStream stream = File.Create(RecentProjectsFileLocation))
        {
          Serialize(RecentProjects, stream);
        }
      }
      // If we don't have permissions to save the recent files list, we eat the exception
      catch (Exception)
      {
        // We failed to save the recent projects file.
      }
    }

    /// <summary>
    ///   Loads the list of recent projects from file at the recent projects location.
    /// </summary>
    public void LoadRecentProjects()
    {
      try
      {
        // A missing file keeps the current list and raises no event.
        if (!File.Exists(RecentProjectsFileLocation))
        {
          return;
        }
        // A file that cannot be read is ignored, and the current list is kept.
        RecentProjects = Deserialize<List<string>>(RecentProjectsFileLocation);
        RaiseRecentProjectsChangedEvent(new RecentProjectsChangedEventArgs {RecentProjects = new List<string>(RecentProjects)});
      }
      // If we don't have permissions to read the recent files list, we eat the exception
      catch (Exception)
      {
        // We failed to read the recent projects file.
      }
    }

    #endregion
  }
}
