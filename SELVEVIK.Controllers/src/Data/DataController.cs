using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Resources;
using System.Xml.Serialization;
using SELVEVIK.Common;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.PackAndGo;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Render;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;
using ProgressPackingEventArgs = SELVEVIK.Controllers.PackAndGo.ProgressPackingEventArgs;

namespace SELVEVIK.Controllers.Data
{
  [Export(typeof (IDataController))]
  public partial class DataController : ControllerBase,
    IDataController,
    IDataControllerData,
    IPlaylistEditorMemento,
    ISurfaceMemento
  {
    #region Read-only fields

    /// <summary>
    ///   Common application data folder.
    /// </summary>
    private readonly string commonApplicationDataFolder = "";

    /// <summary>
    ///   The default content project directory.
    /// </summary>
    private readonly string defaultProjectDirectory = "";

    /// <summary>
    ///   The default content project name.
    /// </summary>
    private readonly string defaultProjectName = "";

    /// <summary>
    ///   The corrupted surface file importing message.
    /// </summary>
    private readonly string corruptedSurfaceFileImportingMessage = $"The surface configuration file is corrupted.{Environment.NewLine}A new surface has been created.";

    /// <summary>
    ///   The message displayed when the surface file does not exist when importing.
    /// </summary>
    private readonly string surfaceFileDoesNotExistImportingMessage =
      $"The surface configuration file does not exist.{Environment.NewLine}Nothing changed.";

    /// <summary>
    ///   The message displayed when the project file is corrupted when loading a project.
    /// </summary>
    private readonly string corruptedProjectFileMessage = $"The Content Manager project file is corrupted.{Environment.NewLine}A new project has been created.";

    /// <summary>
    ///   The message displayed when the project file does not exist when loading a project.
    /// </summary>
    private readonly string projectFileDoesNotExistMessage =
      $"The Content Manager project file does not exist.{Environment.NewLine}A new project has been created.";

    /// <summary>
    ///   The message displayed when the surface file is corrupted when loading a project.
    /// </summary>
    private readonly string corruptedSurfaceFileMessage = $"The surface configuration file is corrupted.{Environment.NewLine}A new project has been created.";

    /// <summary>
    ///   The message displayed when the surface file does not exist when loading a project.
    /// </summary>
    private readonly string surfaceFileDoesNotExistMessage =
      $"The surface configuration file does not exist.{Environment.NewLine}A new project has been created.";

    #endregion

    #region Static readonly

    #region Constants

    /// <summary>
    /// These extensions name the files written on save. The project file stores its surface file
    /// name with the extension included, and loading uses that stored name.
    /// </summary>
    public static string ContentDirectory = "Content";
    public static string ProjectExtension = ".lcp";
    public static string SurfaceExtension = ".lsc";
    public static string FileExtensionPanelContent = ".lcf";

    #endregion

    #endregion

    #region Fields

    /// <summary>
    ///   The location of the loaded or saved content project.
    /// </summary>
    private string projectFileLocation = string.Empty;

    /// <summary>
    ///   The data container at the moment of the last save or load.
    /// </summary>
    private SavedDataContainer baseSavedDataContainer;

    /// <summary>
    ///   Whether the project has changed since it was saved.
    /// </summary>
    private bool isProjectChanged;

    private IWallControllerData wallController;

    private INetworkControllerData networkController;

    private IMediaControllerData mediaController;

    private IPreviewControllerData previewController;

    private IPackAndGoController packAndGoController;

    #endregion

    public DataController(IPackAndGoController packAndGoController)
    {
      // The memento managers must exist before any controller property is assigned, because those
      // setters hand the managers to the controllers. MEF sets property imports only after the
      // constructor has run.
      InitializeSurfaceMementoManager();
      InitializePlaylistEditorMementoManager();
      PackAndGoController = packAndGoController;

      #region Store public files receive default surface and default project file receive default lcp file location

      // get the location of the common application data folder
      commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

      // concat the common application data folder location and the location of 'Content Manager' folder
      commonApplicationDataFolder = Path.Combine(commonApplicationDataFolder, @"Zentevik SELVEVIK\Content Manager");

      // if the folder does not exists, create it
      try
      {
        // A failure here is ignored. The folder is still used for the default project and the
        // recent projects file, and writes there report or swallow their own errors.
        if (!Directory.Exists(commonApplicationDataFolder))
        {
          Directory.CreateDirectory(commonApplicationDataFolder);
        }
      }
      catch (Exception)
      {
        // unable to create directory
      }

      // set the default project directory
      defaultProjectDirectory = commonApplicationDataFolder;

      // set the default project name
      defaultProjectName = "default";

      #endregion
    }

    #region Properties

    /// <summary>
    ///   The Wall Controller.
    /// </summary>
    /// <remarks>
    ///   The Wall Controller is imported.
    /// </remarks>
    [Import]
    public IWallControllerData WallController
    {
      get { return wallController; }
      set
      {
        wallController = value;
        // Assigning the wall or network controller shares the surface undo history with it. The
        // media and preview setters share the playlist editor history instead.
        InitializeSurfaceMementoManagerOnController(wallController);
      }
    }

    /// <summary>
    ///   The Network Controller.
    /// </summary>
    /// <remarks>
    ///   The Network Controller is imported.
    /// </remarks>
    [Import]
    public INetworkControllerData NetworkController
    {
      get { return networkController; }
      set
      {
        networkController = value;
        InitializeSurfaceMementoManagerOnController(networkController);
      }
    }

    /// <summary>
    ///   The Media Controller.
    /// </summary>
    /// <remarks>
    ///   The Media Controller is imported.
    /// </remarks>
    [Import]
    public IMediaControllerData MediaController
    {
      get { return mediaController; }
      set
      {
        mediaController = value;
        InitializePlaylistEditorMementoManagerOnController(mediaController);
      }
    }

    /// <summary>
    ///   The Preview Controller.
    /// </summary>
    /// <remarks>
    ///   The Preview Controller is imported.
    /// </remarks>
    [Import]
    public IPreviewControllerData PreviewController
    {
      get { return previewController; }
      set
      {
        previewController = value;
        InitializePlaylistEditorMementoManagerOnController(previewController);
      }
    }

    /// <summary>
    ///   The Render Controller.
    /// </summary>
    /// <remarks>
    ///   The Render Controller is imported.
    /// </remarks>
    [Import]
    public IRenderControllerData RenderController { get; set; }

    /// <summary>
    ///   Controller that is used to handle Pack&Go functionality.
    /// </summary>
    /// <remarks>
    ///   The PackAndGoProcessor Controller is imported.
    /// </remarks>
    [Import]
    public IPackAndGoController PackAndGoController
    {
      get { return packAndGoController; }
      private set
      {
        // Null is rejected because the setter subscribes to the controller's events straight away.
        if (value == null)
        {
          throw new ArgumentException($"{nameof(PackAndGoController)} may not be null.");
        }

        // Importing the instance the constructor already set must not subscribe to it twice.
        if (value == packAndGoController)
        {
          return;
        }

        packAndGoController = value;
        // Each packing event is raised again with this controller as sender, so listeners only
        // need to subscribe here.
        packAndGoController.StartingPacking += (s, e) => StartingPacking?.Invoke(this, e);
        packAndGoController.ProgressPacking += (s, e) => ProgressPacking?.Invoke(this, e);
        packAndGoController.FinishedPacking += (s, e) => FinishedPacking?.Invoke(this, e);
        packAndGoController.CancelledPacking += (s, e) => CancelledPacking?.Invoke(this, e);
        packAndGoController.FailedPacking += (s, e) => FailedPacking?.Invoke(this, e);
      }
    }

    public event EventHandler StartingPacking;

    public event EventHandler FinishedPacking;

    public event EventHandler CancelledPacking;

    public event EventHandler<FailedPackingEventArgs> FailedPacking;

    public event EventHandler<ProgressPackingEventArgs> ProgressPacking;

    #endregion

    #region registering recent projects

    /// <summary>
    ///   Occurs when [recent projects changed].
    /// </summary>
    /// <remarks>
    ///   The RecentProjectChanged event is fired when the recent projects list has been changed.
    /// </remarks>
    public event EventHandler<RecentProjectsChangedEventArgs> RecentProjectsChanged;

    #endregion

    #region IDataControllerData wrappers

    /// <summary>
    ///   Gets the media data.
    /// </summary>
    /// <value>The media data.</value>
    /// 
    /// <remarks>
    ///   Used to hook to the <see cref="MediaData" /> object from the Media Controller.
    /// </remarks>
    public MediaData MediaData => MediaController.MediaData;

    /// <summary>
    ///   Gets the preview data.
    /// </summary>
    /// <value>The preview data.</value>
    /// <remarks>
    ///   Used to hook to the <see cref="WallOffsetData" /> object from the Preview Controller.
    /// </remarks>
    public WallOffsetData WallOffsetData => PreviewController.WallOffsetData;

    /// <summary>
    ///   Gets the wall data.
    /// </summary>
    /// <value>The wall data.</value>
    /// <remarks>
    ///   Used to hook to the <see cref="WallData" /> object from the Wall Controller.
    /// </remarks>
    public WallData WallData => WallController.WallData;

    /// <summary>
    ///   Gets the network data.
    /// </summary>
    /// <value>The network data.</value>
    /// <remarks>
    ///   Used to hook to the <see cref="NetworkData" /> object from the Network Controller.
    /// </remarks>
    public NetworkData NetworkData => NetworkController.NetworkData;

    /// <summary>
    ///   Gets the render settings.
    /// </summary>
    /// <value>The render settings.</value>
    /// <remarks>
    ///   Used to hook to the <see cref="RenderSettings" /> object from the Render Controller.
    /// </remarks>
    public RenderSettings RenderSettings => RenderController.RenderSettings;

    /// <summary>
    ///   Links a wall panel on a network configuration.
    /// </summary>
    /// <param name="networkConfigurationId">The network configuration identifier.</param>
    /// <param name="wallPanelId">The wall panel identifier.</param>
    public void LinkWallPanelOnNetworkConfiguration(int networkConfigurationId, string wallPanelId)
    {
      NetworkController.LinkWallPanelOnNetworkConfiguration(networkConfigurationId, wallPanelId);
    }

    /// <summary>
    ///   Links a network configuration on a wall panel.
    /// </summary>
    /// <param name="wallPanelId">The wall panel identifier.</param>
    /// <param name="networkConfigurationId">The network configuration identifier.</param>
    public void LinkNetworkConfigurationOnWallPanel(string wallPanelId, int networkConfigurationId)
    {
      WallController.LinkNetworkConfigurationOnWallPanel(wallPanelId, networkConfigurationId);
    }

    /// <summary>
    ///   Toggles the identification of a player.
    /// </summary>
    /// <param name="networkConfigurationId">The network configuration identifier.</param>
    public void IdentifyPlayer(int networkConfigurationId)
    {
      NetworkController.ToggleIdentifyPlayer(networkConfigurationId);
    }

    /// <summary>
    ///   Selects the playlist.
    /// </summary>
    /// <param name="id">The identifier.</param>
    public void SelectPlaylist(int id)
    {
      MediaController.SelectPlaylist(id);
    }

    /// <summary>
    ///   A new selection is previewed.
    /// </summary>
    /// <remarks>
    /// This triggers the Preview Controller when its selection has changed.
    ///   This is used to communicate with the Media Controller without
    ///   existing references.
    /// </remarks>
    public void PreviewNewSelection()
    {
      PreviewController.PreviewNewSelection();
    }

    /// <summary>
    ///   Updates the media information.
    /// </summary>
    /// <remarks>
    /// This triggers the Media Controller when it must update the media information.
    ///   This is used to communicate with the Preview Controller without
    ///   existing references.
    /// </remarks>
    public void UpdateMediaInformation()
    {
      MediaController.UpdateMediaInformation();
    }

    /// <summary>
    ///   Updates the or add wall offset.
    /// </summary>
    /// <param name="wallOffset">The wall offset.</param>
    /// <remarks>
    /// This triggers the Preview Controller when a new Wall Offset is received.
    ///   This is used to communicate with the Media Controller without
    ///   existing references.
    /// </remarks>
    public void UpdateOrAddWallOffset(WallOffset wallOffset)
    {
      PreviewController.UpdateOrAddWallOffset(wallOffset);
    }

    /// <summary>
    ///   Removes the unused wall offsets.
    /// </summary>
    /// <remarks>
    /// This triggers the Preview Controller to remove unused wall offsets.
    ///   This is used to communicate with the Media Controller without
    ///   existing references.
    /// </remarks>
    public void RemoveUnusedWallOffsets()
    {
      PreviewController.RemoveUnusedWallOffsets();
    }

    #endregion

    #region Private methods

    /// <summary>
    ///   Generates the absolute path to a file using a common project location.
    /// </summary>
    /// <param name="projectLocation">
    ///   The relative path of the project location based on Application Data on PC or missing on Panel.
    /// </param>
    /// <param name="location">The absolute path of the file in question.</param>
    /// <returns>The generated absolute path.</returns>
    /// <exception cref="System.Exception"></exception>
    private static string GenerateAbsolutePath(string projectLocation, string location)
    {
      projectLocation = Path.GetFullPath(projectLocation);

      if (!projectLocation.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        projectLocation += Path.DirectorySeparatorChar;
      }

      // %AppData% stands for the machine-wide common application data folder, not the user's
      // profile folder. This expands the token that GenerateRelativePath writes.
      if (location.StartsWith("%AppData%"))
      {
        var commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        location = location.Replace("%AppData%", commonApplicationDataFolder);
      }

      // Path.Combine returns an absolute location unchanged. GetFullPath collapses ".." segments,
      // so project "C:\Shows\Demo" and "..\Media\a.wmv" give "C:\Shows\Media\a.wmv".
      // The stored backslashes become the separator of the system that loads the project.
      location = Path.GetFullPath(Path.Combine(projectLocation, location.Replace('\\', Path.DirectorySeparatorChar)));
      return location;
    }

    /// <summary>
    /// Prepares the project for uploading to the sync gateway.
    /// </summary>
    /// <param name="project">if set to <c>true</c> [project].</param>
    /// <param name="surface">if set to <c>true</c> [surface].</param>
    /// <exception cref="System.Exception">Could not prepare files because it was never rendered and never saved.</exception>
    public void PrepareProjectForUploading(bool project, bool surface, bool schedule)
    {
      // A name is only needed when a project or surface file is written. It is the last rendered
      // file name, else the saved project's name, so an unsaved project that was never rendered
      // cannot be prepared.
      string lcpAndLscName = string.Empty;
      if (project || surface)
      {
        lcpAndLscName = RenderSettings.LcfFileName;

        // if the name of the file is not set then it was never rendered
        if (string.IsNullOrEmpty(lcpAndLscName))
        {
          lcpAndLscName = ProjectName;
        }

        if (string.IsNullOrEmpty(lcpAndLscName))
        {
          throw new Exception("Could not prepare files because it was never rendered and never saved.");
        }
      }

      // create project and surface file for each wallpanel
      foreach (var wallPanel in WallData.WallPanels)
      {
        // Every wall panel gets its own folder inside the project directory, named after its
        // player name, and each folder receives the same files.
        var wallpanelTempUploadDirectory = Path.Combine(ProjectDirectory, wallPanel.PlayerName);
        if (!Directory.Exists(wallpanelTempUploadDirectory))
        {
          Directory.CreateDirectory(wallpanelTempUploadDirectory);
        }

        if (project)
        {
          // Media paths are made relative to the panel folder, which is one level below the
          // project folder. Media at "<project>\Content\a.wmv" is therefore stored as
          // "..\Content\a.wmv".
          StoreProjectFile(wallpanelTempUploadDirectory, lcpAndLscName);
        }

        if (surface)
        {
          StoreSurfaceFile(wallpanelTempUploadDirectory, lcpAndLscName);
        }
      }
    }

    /// <summary>
    ///   Gets all playlist items which use the inventory item.
    /// </summary>
    /// <param name="inventoryItem">The inventory item.</param>
    /// <param name="playlists">The playlists.</param>
    /// <returns></returns>
    private static IEnumerable<PlaylistItem> GetAllPlaylistItemsWhichUseTheInventoryItem(InventoryItem inventoryItem, IEnumerable<Playlist> playlists)
    {
      // Items are matched by exact Location text. The result is a list, so it still holds the same
      // items after the caller rewrites their locations.
      var items = new List<PlaylistItem>();
      foreach (var playlist in playlists)
      {
        items.AddRange(playlist.Items.Where(playlistItem => playlistItem.Location == inventoryItem.Location));
      }

      return items;
    }

    /// <summary>
    /// Packs the project, its surface, its media and each panel's output folder into one zip file
    /// at filePath\fileName. The calls are queued on the pack and go thread in this order.
    /// </summary>
    public void PackAndGo(string filePath, string fileName, bool removeUnusedInventoryItems = true, bool compress = true)
    {
      if (removeUnusedInventoryItems)
      {
        MediaController.RemoveUnusedInventoryItems();
      }

      byte[] project, surface;
      using (var stream = new MemoryStream())
      {
        // Inside the package every media file lies in the Content folder beside the project file.
        SerializeProject(stream, ProjectName, location => Path.Combine(ContentDirectory, Path.GetFileName(location)));
        project = stream.ToArray();
      }
      using (var stream = new MemoryStream())
      {
        SerializeSurface(stream);
        surface = stream.ToArray();
      }

      packAndGoController.CreatePackage(Path.Combine(filePath, fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? fileName : fileName + ".zip"), compress);
      packAndGoController.SetProjectName(ProjectName);
      packAndGoController.AddContentFiles(MediaData.Inventory.Select(i => i.Location).ToList());
      packAndGoController.AddOutputFolders(WallData.WallPanels.Select(p => Path.Combine(ProjectDirectory, p.PlayerName)).Distinct().ToList());
      packAndGoController.AddProjectFile(project, ProjectName);
      packAndGoController.AddSurfaceFile(surface, ProjectName);
      packAndGoController.SavePackage();
    }

    /// <summary>
    /// Cancels the packing.
    /// </summary>
    public void CancelPacking()
    {
      packAndGoController.Cancel();
    }

    /// <summary>
    /// Serializes the specified object into the destination stream.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="obj">The object.</param>
    /// <param name="destinationStream">The destination stream.</param>
    private static void Serialize<T>(T obj, Stream destinationStream)
    {
      var serializer = new XmlSerializer(typeof (T));

      var nameSpacePrefixes = new XmlSerializerNamespaces();
      // Passing an explicit namespace set replaces the serializer's default declarations, so only
      // the xsi prefix is declared on the root element.
      nameSpacePrefixes.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
      serializer.Serialize(destinationStream, obj, nameSpacePrefixes);
    }

    /// <summary>
    /// Deserializes the specified file path.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filePath">The file path.</param>
    /// <returns></returns>
    private static T Deserialize<T>(string filePath)
    {
      T result;
      var serializer = new XmlSerializer(typeof (T));
      // The file is closed before returning. Read and format errors propagate, and the load and
      // import paths turn them into their own user messages.
      using (FileStream reader = File.OpenRead(filePath))
      {
        result = (T) serializer.Deserialize(reader);
      }
      return result;
    }

    /// <summary>
    /// Raises the <see cref="E:RecentProjectsChanged" /> event.
    /// </summary>
    /// <param name="e">The <see cref="RecentProjectsChangedEventArgs"/> instance containing the event data.</param>
    private void RaiseRecentProjectsChangedEvent(RecentProjectsChangedEventArgs e)
    {
      EventHandler<RecentProjectsChangedEventArgs> handler = RecentProjectsChanged;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public override void Dispose()
    {
      Utilities.UnsubscribeAllEventHandlers(this);
    }

    #endregion
  }
}
