/*
 * Holds shared routed UI commands as static fields. Each has display text, a name, this class as
 * owner and a key-gesture collection, which may be empty. Controls can reference the fields from
 * markup and handle them through CommandBinding. An assigned gesture invokes its command when
 * keyboard focus lies within an element whose command bindings handle it.
 */
using System.Windows.Input;

namespace SELVEVIK.Controls
{
    /// <summary>
    /// Every command is a static field, so creating an instance adds nothing.
    /// </summary>
    public class UserControlCommands
    {
        public UserControlCommands()
        {
        }
        /// <summary>
        /// The first argument is the Text that a bound menu item shows when it has no header of its
        /// own, and the second is the Name. F12 alone triggers this command.
        /// </summary>
        public static RoutedUICommand SaveAsProject = new RoutedUICommand("Save Project As", "SaveAsProject", typeof(UserControlCommands), new InputGestureCollection
            {
                new KeyGesture(Key.F12)
            });

        /// <summary>
        /// Ctrl+G triggers Pack &amp; Go.
        /// </summary>
        public static RoutedUICommand PackAndGo = new RoutedUICommand("Pack & Go", "PackAndGo", typeof(UserControlCommands), new InputGestureCollection
            {
                new KeyGesture(Key.G, ModifierKeys.Control)
            });

        /// <summary>
        /// An empty gesture collection means the command has no keyboard shortcut and runs only
        /// from elements bound to it.
        /// </summary>
        public static RoutedUICommand AddPanel = new RoutedUICommand("Adds a new panel to the surface", "AddPanel", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand DeletePanel = new RoutedUICommand("Delete the selected panel", "DeletePanel", typeof(UserControlCommands), new InputGestureCollection());

        /// <summary>
        /// Ctrl+P belongs to preview, and GoToPreviousStep adds Alt to the same key, so the two
        /// shortcuts do not collide.
        /// </summary>
        public static RoutedUICommand ChangePreviewMode = new RoutedUICommand("Enables or disables preview",
                                                                                        "ChangePreviewMode",
                                                                                        typeof (UserControlCommands),
                                                                                        new InputGestureCollection
                                                                                            {
                                                                                                new KeyGesture(Key.P, ModifierKeys.Control)
                                                                                            });
        public static RoutedUICommand EnableAdvancedPanelProperties = new RoutedUICommand("Enables or disables advanced properties of a panel", "EnableAdvancedPanelProperties", typeof(UserControlCommands), new InputGestureCollection());


        public static RoutedUICommand AutoSizeSelectedPanels = new RoutedUICommand("Auto size selected panel(s)", "AutoSizeSelectedPanels", typeof(UserControlCommands), new InputGestureCollection());


        /// <summary>
        /// Locking and unlocking are separate commands, so their handlers can enable each one
        /// independently instead of toggling.
        /// </summary>
        public static RoutedUICommand LockWindow = new RoutedUICommand("Lock Window", "LockWindow", typeof(UserControlCommands), new InputGestureCollection());
        public static RoutedUICommand UnlockWindow = new RoutedUICommand("Unlock Window", "UnlockWindow", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand ImportMedia = new RoutedUICommand("Import media in your inventory", "ImportMedia", typeof(UserControlCommands), new InputGestureCollection());
        public static RoutedUICommand ImportSurface = new RoutedUICommand("Import a surface", "ImportSurface", typeof(UserControlCommands), new InputGestureCollection());
        public static RoutedUICommand ImportOnlineSurface = new RoutedUICommand("Import the surface from the found master panel", "ImportSurface", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand ExportSurface = new RoutedUICommand("Export the current surface", "ExportSurface", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand UpdateFirmware = new RoutedUICommand("Update firmware of panels", "UpdatePanels", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand OpenMasterPages = new RoutedUICommand("Opens all assigned master pages", "OpenMasterPages", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand RemoveInventoryItem = new RoutedUICommand("Remove inventory item", "RemoveInventoryItem", typeof(UserControlCommands), new InputGestureCollection());

        /// <summary>
        /// Starting and cancelling rendering are separate commands, so each can report its own
        /// CanExecute state while a render runs or is idle.
        /// </summary>
        public static RoutedUICommand StartRendering = new RoutedUICommand("Start the render process", "StartRendering", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand CancelRendering = new RoutedUICommand("Cancel the render process", "CancelRendering", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand LoadRecentProject = new RoutedUICommand("Load recent project", "LoadRecentProject", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand SaveDefaultProject = new RoutedUICommand("Save Default Project", "SaveDefaultProject", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand OpenDefaultProject = new RoutedUICommand("Open Default Project", "OpenDefaultProject", typeof(UserControlCommands), new InputGestureCollection());

        public static RoutedUICommand InstallNewVersion = new RoutedUICommand("Install new version", "InstallNewVersion", typeof(UserControlCommands), new InputGestureCollection());

        #region Navigation commands

        /// <summary>
        /// Ctrl+Alt+N and Ctrl+Alt+P step forward and back. The Alt modifier keeps them apart from
        /// the Ctrl-only gestures declared above.
        /// </summary>
        public static RoutedUICommand GoToNextStep = new RoutedUICommand("Go to the next step", "GoToNextStep", typeof(UserControlCommands),new InputGestureCollection
            {
                new KeyGesture(Key.N, ModifierKeys.Control | ModifierKeys.Alt)
            });

        public static RoutedUICommand GoToPreviousStep = new RoutedUICommand("Go to the previous step", "GoToPreviousStep", typeof(UserControlCommands), new InputGestureCollection
            {
                new KeyGesture(Key.P, ModifierKeys.Control | ModifierKeys.Alt)
            });

        #endregion
    }
}
