using System;
using System.ComponentModel.Composition;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
  public partial class DataController : IPlaylistEditorMemento, ISurfaceMemento
  {
    #region ISurfaceMemento Members

    /// <summary>
    /// Gets the <seealso cref="SurfaceMementoManager"/> used to create Memento's for <seealso cref="Surface"/> editing.
    /// </summary>
    public IMementoManager<Surface> SurfaceMementoManager { get; set; }

    /// <summary>
    /// Occurs when [redo surface configurator begin].
    /// </summary>
    /// <remarks>
    /// Indicates that a redo of the <seealso cref="Surface"/> editing begins.
    /// </remarks>
    public event EventHandler RedoSurfaceConfiguratorBegin;

    /// <summary>
    /// Occurs when [redo surface configurator end].
    /// </summary>
    /// <remarks>
    /// Indicates that a redo of the <seealso cref="Surface"/> editing ends.
    /// </remarks>
    public event EventHandler RedoSurfaceConfiguratorEnd;

    /// <summary>
    /// Occurs when [undo surface configurator begin].
    /// </summary>
    /// <remarks>
    /// Indicates that an undo of the <seealso cref="Surface"/> editing begins.
    /// </remarks>
    public event EventHandler UndoSurfaceConfiguratorBegin;

    /// <summary>
    /// Occurs when [undo surface configurator end].
    /// </summary>
    /// <remarks>
    /// Indicates that an undo of the <seealso cref="Surface"/> editing ends.
    /// </remarks>
    public event EventHandler UndoSurfaceConfiguratorEnd;

    /// <summary>
    /// Creates a <seealso cref="MementoManager{Surface}"/> for the <seealso cref="Surface"/>.
    /// </summary>
    private void InitializeSurfaceMementoManager()
    {
      // This is created in the constructor, before MEF sets the wall and network controller
      // properties that receive it.
      SurfaceMementoManager = new MementoManager<Surface>();
    }

    /// <summary>
    /// Overrides the <seealso cref="IMementoControllerData.MementoManager"/> if supported by the controller.
    /// </summary>
    /// <param name="controller">The controller.</param>
    private void InitializeSurfaceMementoManagerOnController(IMementoControllerData controller)
    {
      // The wall and network controllers share this manager, so one undo step covers both the wall
      // and its network layout.
      if (controller is IWallControllerData || controller is INetworkControllerData)
      {
        controller.MementoManager = SurfaceMementoManager;
      }
    }

    /// <summary>
    /// Creates an inital <seealso cref="IMemento{T}"/> for the
    /// <seealso cref="Surface"/>.
    /// </summary>
    /// <remarks>
    /// Current data is used to create the intial <seealso cref="IMemento{T}"/>.
    /// </remarks>
    private void CreateNewSurfaceMementoRoot()
    {
      // This is called after the surface is replaced on load, import and new project, so undo does
      // not reach back into a replaced surface.
      SurfaceMementoManager.SetRootAndClearHistory(new Surface
      {
        WallData = WallController.WallData,
        NetworkData = NetworkController.NetworkData,
      });
    }
    
    /// <summary>
    /// Redoes the surface controller.
    /// </summary>
    public void RedoSurfaceConfigurator()
    {
      RaiseRedoSurfaceConfiguratorBeginEvent(new EventArgs());

      // A null result means there is nothing to redo. The surface stays unchanged, but both events
      // are still raised.
      var surfaceMemento = SurfaceMementoManager.Redo();
      if (surfaceMemento != null)
      {
        // Network data is imported before wall data, in the same order as every surface import.
        NetworkController.ImportNetworkData(surfaceMemento.NetworkData);
        WallController.ImportWallData(surfaceMemento.WallData);
      }

      RaiseRedoSurfaceConfiguratorEndEvent(new EventArgs());
    }
    /// <summary>
    /// Undoes the surface controller.
    /// </summary>
    public void UndoSurfaceConfigurator()
    {
      RaiseUndoSurfaceConfiguratorBeginEvent(new EventArgs());

      // A null result means there is nothing to undo. The surface stays unchanged, but both events
      // are still raised.
      var surfaceMemento = SurfaceMementoManager.Undo();
      if (surfaceMemento != null)
      {
        NetworkController.ImportNetworkData(surfaceMemento.NetworkData);
        WallController.ImportWallData(surfaceMemento.WallData);
      }

      RaiseUndoSurfaceConfiguratorEndEvent(new EventArgs());
    }

    /// <summary>
    /// Raises the <see cref="RedoSurfaceConfiguratorBegin"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseRedoSurfaceConfiguratorBeginEvent(EventArgs e)
    {
      EventHandler handler = RedoSurfaceConfiguratorBegin;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="RedoSurfaceConfiguratorEnd"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseRedoSurfaceConfiguratorEndEvent(EventArgs e)
    {
      EventHandler handler = RedoSurfaceConfiguratorEnd;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="UndoSurfaceConfiguratorBegin"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseUndoSurfaceConfiguratorBeginEvent(EventArgs e)
    {
      EventHandler handler = UndoSurfaceConfiguratorBegin;
      handler?.Invoke(this, e);
    }

    /// <summary>
    /// Raises the <see cref="UndoSurfaceConfiguratorEnd"/> event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="EventArgs"/> instance containing the event data.
    /// </param>
    private void RaiseUndoSurfaceConfiguratorEndEvent(EventArgs e)
    {
      EventHandler handler = UndoSurfaceConfiguratorEnd;
      handler?.Invoke(this, e);
    }

    #endregion
  }
}
