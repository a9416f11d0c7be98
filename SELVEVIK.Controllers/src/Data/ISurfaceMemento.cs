/*
 * Declares surface-configurator undo and redo in the same shape as the playlist-editor version,
 * with Begin and End events around each.
 */
using System;

namespace SELVEVIK.Controllers.Data
{
    public interface ISurfaceMemento
    {
        event EventHandler RedoSurfaceConfiguratorBegin;
        event EventHandler RedoSurfaceConfiguratorEnd;

        event EventHandler UndoSurfaceConfiguratorBegin;
        event EventHandler UndoSurfaceConfiguratorEnd;

        void RedoSurfaceConfigurator();

        void UndoSurfaceConfigurator();
    }
}
