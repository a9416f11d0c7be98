/*
 * Hosts a wall layout editor on an ink canvas, with each wall panel shown as a WallPanelControl
 * child, kept in step with the shared MainController singleton. Edits made on the canvas, such as
 * moving, resizing, deleting, pasting or auto-sizing, are not applied to the controls directly;
 * they are sent to the controller, whose events (panel added, updated, removed, wall created or
 * updated) then rebuild or patch the canvas children. The WallProperties object holds the current
 * wall and the selected panel controls, which the property panes bind to and commit through.
 * Canvas selection and move or resize events are intercepted so every geometry change goes through
 * the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Wall
{
    public partial class WallEditorControl : UserControl
    {
        #region <---------- Dependency properties ---------->

        /// <summary>
        /// Registered with a null default; the constructor replaces it with a fresh instance
        /// outside design mode, and the handlers below expect it to be non-null.
        /// </summary>
        public static readonly DependencyProperty WallPropertiesProperty =
            DependencyProperty.Register("WallProperties", typeof(WallProperties), typeof(WallEditorControl),
                new UIPropertyMetadata(null));

        public WallProperties WallProperties
        {
            get { return (WallProperties) GetValue(WallPropertiesProperty); }
            set { SetValue(WallPropertiesProperty, value); }
        }

        #endregion

        /// <summary>
        /// Filters the canvas children down to panel controls, skipping any other element on the
        /// canvas, and is re-evaluated on each read.
        /// </summary>
        public IEnumerable<WallPanelControl> WallPanelControls
        {
            get { return wallCanvas.Children.Cast<UIElement>().OfType<WallPanelControl>(); }
        }

        #region <---------- Constructor ---------->

        public WallEditorControl()
        {
            InitializeComponent();
            // In the designer the control returns here, so WallProperties stays null and no
            // controller events are subscribed.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            WallProperties = new WallProperties();

            MainController.Instance.WallPanelAdded += OnWallPanelAdded;
            MainController.Instance.WallPanelUpdated += OnWallPanelUpdated;
            MainController.Instance.NewWallCreated += OnNewWallCreated;
            MainController.Instance.WallUpdated += OnWallUpdated;
            MainController.Instance.WallPanelRemoved += OnWallPanelRemoved;

            MainController.Instance.ProjectLoaded += OnProjectLoaded;

            MainController.Instance.MultipleAssignedMasterPanels += OnMultipleAssignedMasterPanels;
            MainController.Instance.MultipleAssignedPanelsWithRemote += OnMultipleAssignedPanelsWithRemote;

            wallCanvas.SelectionChanging += OnSelectionChanging;
            wallCanvas.SelectionMoving += OnSelectionLocationChanged;
            wallCanvas.SelectionResizing += OnSelectionLocationChanged;
        }

        #endregion

        private void OnProjectLoaded(object sender, EventArgs e)
        {
            // Selecting an empty list clears whatever selection was left over from the previous
            // project.
            wallCanvas.Select(new List<UIElement>());
        }

        private void OnNewWallCreated(object sender, NewWallCreatedEventArgs e)
        {
            // A new wall drops every existing panel control; panels for it arrive later through
            // the panel-added event.
            wallCanvas.Children.Clear();

            // The canvas is sized to the wall, which is the limit that
            // PatchNewRectangleToBoundariesOfWall clamps selections to.
            wallCanvas.Width = e.Wall.Width;
            wallCanvas.Height = e.Wall.Height;
            WallProperties.Wall = e.Wall;
            RefreshGridMarkers(e.Wall);
        }

        private void OnWallUpdated(object sender, WallUpdatedEventArgs e)
        {
            wallCanvas.Width = e.Wall.Width;
            wallCanvas.Height = e.Wall.Height;
            WallProperties.Wall = e.Wall;
            RefreshGridMarkers(e.Wall);
        }

        private void RefreshGridMarkers(SELVEVIK.Models.Wall wall)
        {
            // The maximum grid marker text binds to the wall itself, so it picks up the wall's
            // values through its data context.
            txtGridMarkerMax.DataContext = wall;
        }

        private void OnWallPanelAdded(object sender, WallPanelAddedEventArgs e)
        {
            var panel = e.WallPanel;
            AddWallPanel(panel, e.NetworkConfigurations);
        }

        private void OnWallPanelRemoved(object sender, WallPanelRemovedEventArgs e)
        {
            // Controls are matched by panel Id, not by reference, because the controls hold clones
            // of the panels. ToList snapshots the matches so the children collection is not
            // changed while it is being enumerated.
            var panelControls = WallPanelControls.Where(w => w.WallPanel.Id == e.WallPanel.Id).ToList();
            foreach (var panelControl in panelControls)
            {
                wallCanvas.Children.Remove(panelControl);
            }
        }

        private void OnWallPanelUpdated(object sender, WallPanelUpdatedEventArgs e)
        {
            foreach (var panel in WallPanelControls.Where(w => w.WallPanel.Id == e.WallPanel.Id))
            {
                // Each matching control gets its own clone, so later edits to the event's panel do
                // not reach the displayed control.
                panel.WallPanel = (WallPanel) e.WallPanel.Clone();
            }

            // Refreshes the property panes so they show the updated values of the selected panels.
            WallProperties.Refresh();
        }

        private void AddWallPanel(WallPanel panel, IEnumerable<NetworkConfiguration> availableNetworkConfigurations)
        {
            var panelControl = new WallPanelControl
            {
                WallPanel = panel,
                AvailableNetworkConfigurations = new List<NetworkConfiguration>(availableNetworkConfigurations),
                Focusable = true
            };

            if (panel.IsNetworkConfigurationAssigned)
                panelControl.UpdateAssignedNetworkConfiguration(panel.NetworkConfigurationId);

            wallCanvas.Children.Add(panelControl);
            // The new panel becomes the sole selection and the canvas takes focus, so keyboard
            // commands such as Delete act on it at once.
            wallCanvas.Select(new List<UIElement> {panelControl});
            wallCanvas.Focus();
        }

        private void OnSelectionChanging(object sender, InkCanvasSelectionChangingEventArgs e)
        {
            // Every panel control is unselected first, then only the elements in the incoming
            // selection are marked selected again.
            foreach (
                var wallPanel in
                    wallCanvas.Children.Cast<object>().Where(panel => panel.GetType() == typeof(WallPanelControl))
                        .Cast<WallPanelControl>())
            {
                wallPanel.Unselect();
            }

            var selectedElements = e.GetSelectedElements();
            // The explicit loop type casts each selected element to WallPanelControl.
            foreach (WallPanelControl element in selectedElements)
            {
                element.Select();
            }

            // The property panes receive the selected panel controls, which is how panel edits
            // learn which panels to change.
            WallProperties.WallPanelControls =
                (from s in selectedElements where s is WallPanelControl select s as WallPanelControl).ToList();
        }

        private void OnSelectionLocationChanged(object sender, InkCanvasSelectionEditingEventArgs e)
        {
            var newRectangle = e.NewRectangle;
            // The proposed rectangle is clamped to the wall before the deltas and ratios are
            // worked out, so panels cannot be dragged off the wall.
            PatchNewRectangleToBoundariesOfWall(e.OldRectangle, ref newRectangle);

            var old = e.OldRectangle;
            var xDelta = newRectangle.X - old.X;
            var yDelta = newRectangle.Y - old.Y;

            // Worked example: old rect X=100, W=200 and new rect X=120, W=300 give xDelta=20 and
            // widthRatio=1.5.
            var widthRatio = newRectangle.Width/old.Width;
            var heightRatio = newRectangle.Height/old.Height;

            foreach (var element in wallCanvas.GetSelectedElements())
            {
                var panelUIElement = (WallPanelControl) element;
                if (panelUIElement == null)
                {
                    return;
                }

                var newPanel = (WallPanel) panelUIElement.WallPanel.Clone();
                newPanel.X += xDelta;
                // Continuing the example, a panel at X=150 shifts to 170, then scales about the
                // new left edge: 120 + (170-120)*1.5 = 195, keeping its relative place in the
                // resized selection.
                newPanel.X = newRectangle.X + (newPanel.X - newRectangle.X)*widthRatio;
                newPanel.Y += yDelta;
                newPanel.Y = newRectangle.Y + (newPanel.Y - newRectangle.Y)*heightRatio;

                // A panel 100 wide becomes 150 in the example; a pure move has ratios of 1 and
                // leaves sizes unchanged.
                newPanel.Width *= widthRatio;
                newPanel.Height *= heightRatio;

                // The controller applies the change and raises the panel-updated event, which
                // copies the new geometry into the control.
                MainController.Instance.UpdateWallPanel(newPanel);
            }

            // Cancelling stops the ink canvas from moving or resizing the elements itself, leaving
            // the controller as the one source of geometry.
            e.Cancel = true;
        }

        private void PatchNewRectangleToBoundariesOfWall(Rect old, ref Rect rect)
        {
            // A move (X changed) is shifted back inside the wall, while a resize (Width changed)
            // is shrunk. Example: canvas width 1000, X=900, W=200 gives xDelta=100, so a move ends
            // at X=800.
            var xDelta = (rect.X + rect.Width) - wallCanvas.Width;
            if (xDelta > 0)
            {
                if (old.X != rect.X)
                {
                    rect.X -= xDelta;
                }
                if (old.Width != rect.Width)
                {
                    rect.Width -= xDelta;
                }
            }

            // The same rule as for width applies to the bottom edge, against the canvas height.
            var yDelta = (rect.Y + rect.Height) - wallCanvas.Height;
            if (yDelta > 0)
            {
                if (old.Y != rect.Y)
                {
                    rect.Y -= yDelta;
                }
                if (old.Height != rect.Height)
                    rect.Height -= yDelta;
            }


            // Past the left edge, a resize loses the overshoot from its width (X=-30, W=200
            // becomes W=170), and X is always pinned to 0.
            if (rect.X < 0)
            {
                if (old.Width != rect.Width)
                {
                    rect.Width += rect.X;
                }
                rect.X = 0;
            }

            // The same left-edge rule applies to the top edge.
            if (rect.Y < 0)
            {
                if (old.Height != rect.Height)
                {
                    rect.Height += rect.Y;
                }
                rect.Y = 0;
            }
        }

        private void OnPanelPropertyPaneKeyUp(object sender, KeyEventArgs e)
        {
            // Only Return commits the panel pane; losing focus commits it as well.
            if (e.Key != Key.Return)
            {
                return;
            }

            WallProperties.ChangePanelInformation();
        }

        private void OnWallPropertyPaneKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            WallProperties.ChangeWallInformation();
        }


        private void OnWallPropertyPaneLostFocus(object sender, RoutedEventArgs e)
        {
            WallProperties.ChangeWallInformation();
        }

        private void OnPanelPropertyPaneLostFocus(object sender, RoutedEventArgs e)
        {
            WallProperties.ChangePanelInformation();
        }

        private void OnCanvasPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Delete handled on key down keeps the canvas from handling the key on its
            // own; removal happens on key up, through the controller.
            if (e.Key != Key.Delete)
            {
                return;
            }
            e.Handled = true;
        }

        private void OnCanvasPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
            {
                return;
            }
            e.Handled = true;
            RemovePanels();
        }

        private void OnDeletePanelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            RemovePanels();
        }

        private void OnAutoSizeSelectedPanelsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the models of the selected panel controls are passed to the controller for
            // auto-correction.
            var wallPanels =
                wallCanvas.GetSelectedElements()
                    .OfType<WallPanelControl>()
                    .Select(control => control.WallPanel)
                    .ToList();
            MainController.Instance.AutoCorrectWallPanels(wallPanels);
        }

        private void OnAutoSizeSelectedPanelsCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAutoSizeSelectedPanels();
        }

        private void OnDeletePanelCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selectedElements = wallCanvas.GetSelectedElements().ToList();
            e.CanExecute = selectedElements.Count > 0;
        }

        private void OnAddPanelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            MainController.Instance.AddWallPanel();
        }

        private void OnEnableAdvancedPanelPropertiesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles the advanced configuration pane between visible and collapsed.
            configurationPane.Visibility = configurationPane.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }


        private void RemovePanels()
        {
            var selectedElements = wallCanvas.GetSelectedElements().ToList();
            if (selectedElements.Count <= 0)
            {
                return;
            }

            // The controller removes the panels and raises the removal event, which then takes the
            // matching controls off the canvas.
            var wallPanels = selectedElements.Cast<WallPanelControl>().Select(element => element.WallPanel).ToList();
            MainController.Instance.RemoveWallPanels(wallPanels);
        }

        private void OnPasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered only when the clipboard holds data in the custom wall panel format.
            e.CanExecute = Clipboard.ContainsData(WallPanelClipboardData.DataFormat);
        }

        private void OnPasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var clipboardData = (WallPanelClipboardData) Clipboard.GetData(WallPanelClipboardData.DataFormat);
            // The clipboard payload is turned back into panels, and the controller pastes them.
            MainController.Instance.PasteWallPanels(clipboardData.ToWallPanel());
        }

        private void OnCopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var wallPanels =
                wallCanvas.GetSelectedElements().OfType<WallPanelControl>().Select(control => control.WallPanel).ToList();
            // The selected panels are wrapped in the clipboard type so they can be stored under
            // its custom format.
            var clipboardData = new WallPanelClipboardData(wallPanels);
            Clipboard.SetData(WallPanelClipboardData.DataFormat, clipboardData);
        }

        private void OnCopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = wallCanvas.GetSelectedElements().Count > 0;
        }

        private void OnMultipleAssignedMasterPanels(object sender, MultipleAssignedMasterPanelsEventArgs e)
        {
            // The warning shows only when more than one panel is assigned as master.
            multipleMastersTextBlock.Visibility = e.MasterPanels > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnMultipleAssignedPanelsWithRemote(object sender, MultipleAssignedPanelsWithRemoteEventArgs e)
        {
            // As with masters, the warning shows only when more than one assigned panel has a
            // remote.
            multipleRemotesTextBlock.Visibility = e.PanelsWithRemote > 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool CanAutoSizeSelectedPanels()
        {
            var configurations =
                wallCanvas.GetSelectedElements().OfType<WallPanelControl>().Select(control =>
                        control.AssignedNetworkConfiguration)
                    .ToList();
            // Also sets the auto-size button's enabled state as a side effect. The result is true
            // when at least one selected panel has an assigned network configuration with factory
            // data, and false on an empty selection.
            return btnAutoSizeSelectedPanels.IsEnabled = configurations.Exists(n => n != null && n.HasFactoryData);
        }

        private void OnAutoDownload(object sender, RoutedEventArgs e)
        {
            // Hands the online surface import entirely to the controller.
            MainController.Instance.ImportOnlineSurface();
        }
    }
}
