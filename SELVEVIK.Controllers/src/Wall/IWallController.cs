/*
 * Edits a wall and its panels: adding, pasting, updating, removing and auto-correcting panels, and
 * assigning or removing a panel's network configuration. Events announce panel additions, updates
 * and removals, and wall creation, updates and removal.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Wall
{
    public interface IWallController : IDisposable
    {
        event EventHandler<WallPanelAddedEventArgs> WallPanelAdded;
        event EventHandler<WallPanelUpdatedEventArgs> WallPanelUpdated;
        event EventHandler<NewWallCreatedEventArgs> NewWallCreated;
        event EventHandler<WallUpdatedEventArgs> WallUpdated;
        event EventHandler<WallRemovedEventArgs> WallRemoved;
        event EventHandler<WallPanelRemovedEventArgs> WallPanelRemoved;

        void AddWallPanel();
        /// <summary>
        /// This file has no using directive for SELVEVIK.Models, so model types are reached as
        /// Models.X through the enclosing SELVEVIK namespace. Even with such a directive, a bare
        /// Wall here would resolve to the SELVEVIK.Controllers.Wall namespace.
        /// </summary>
        void PasteWallPanels(List<Models.WallPanel> panels);
        void UpdateWallPanel(Models.WallPanel panel);
        void UpdateWall(Models.Wall wall);
        void AssignNetworkConfiguration(Models.WallPanel panel, Models.NetworkConfiguration configuration);
        void UnassignNetworkConfiguration(Models.WallPanel panel);
        void RemoveWallPanel(Models.WallPanel panelToRemove);
        /// <summary>
        /// Batch form of RemoveWallPanel that accepts any IEnumerable of panels.
        /// </summary>
        void RemoveWallPanels(IEnumerable<Models.WallPanel> panelsToRemove);
        void AutoCorrectWallPanel(Models.WallPanel panel);
        /// <summary>
        /// Batch form of AutoCorrectWallPanel that accepts any IEnumerable of panels.
        /// </summary>
        void AutoCorrectWallPanels(IEnumerable<Models.WallPanel> panels);
    }
}
