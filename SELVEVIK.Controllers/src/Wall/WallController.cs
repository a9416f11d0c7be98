using SELVEVIK.Common;
using SELVEVIK.Controllers.Data;
using SELVEVIK.Controllers.Memento;
using SELVEVIK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace SELVEVIK.Controllers.Wall
{
    
    
    /// <summary>
    /// Owns the wall layout in WallData. Public edits carry the ProjectChanged and Memento aspects,
    /// and event args carry Clone() results rather than the live wall and panels.
    /// </summary>
    public class WallController:ControllerBase,IWallController,IWallControllerData
    {
        /// <summary>
        /// Must be set before adding, pasting, assigning, auto-correcting or importing panels;
        /// those paths dereference it without a null check.
        /// </summary>
        public IDataControllerData DataController { get; set; }
        public WallData WallData { get; private set; }
        public WallController() : base()
        {
            WallData = new WallData();
        }
        #region "events"

        #region "event: WallPanelAdded"
        public event EventHandler<WallPanelAddedEventArgs> WallPanelAdded;
        #endregion

        #region "event: WallPanelUpdated"
        public event EventHandler<WallPanelUpdatedEventArgs> WallPanelUpdated;
        #endregion

        #region "event: NewWallCreated"
        public event EventHandler<NewWallCreatedEventArgs> NewWallCreated;
        #endregion

        #region "event: WallUpdated"
        // Raised when the Wall is updated
        public event EventHandler<WallUpdatedEventArgs> WallUpdated;
        #endregion

        #region "event: WallRemoved"
        // Wall Removed Event
        public event EventHandler<WallRemovedEventArgs> WallRemoved;
        #endregion

        #region "event: WallPanelRemoved"
        // Wall Panel Removed Event
        public event EventHandler<WallPanelRemovedEventArgs> WallPanelRemoved;
        #endregion

        #endregion
        #region "IDisposable"
        public override void Dispose()
        {
            Utilities.UnsubscribeAllEventHandlers(this);
        }
        #endregion

        #region "add wall"
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void AddWallPanel()
        {
            var wallPanel = new WallPanel()
            {
                PlayerName = GetUniquePlayerName(),
                Height = WallPanel.DefaultHeight,
                Width = WallPanel.DefaultWidth
            };

            // The translation is computed before the panel is added; otherwise the new panel's own
            // position would always count as occupied and force a shift.
            var translation = CalculateTranslationPasteVector(new Rect(wallPanel.X, wallPanel.Y, wallPanel.Width, wallPanel.Height));
            wallPanel.X += translation.X;
            wallPanel.Y += translation.Y;

            WallData.WallPanels.Add(wallPanel);

            var networkConfigurations = DataController.NetworkData.NetworkConfigurations.Clone();
            var data = (WallData)WallData.Clone();
            RaiseWallPanelAddedEvent(new WallPanelAddedEventArgs()
            {
                WallPanel = (WallPanel)wallPanel.Clone(),
                NetworkConfigurations = networkConfigurations,
                WallData = data
            });
        }
        #endregion

        #region "paste wall"
        /// <summary>
        /// Paste Wall Panels
        /// This will also apply a translate function, which shifts the new
        /// wall panels away from the positions of the previously copied ones
        /// </summary>
        /// <param name="wallPanels"></param>
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void PasteWallPanels(List<WallPanel> wallPanels)
        {
            // An empty list would leave the bounding rectangle at double.MaxValue, so it has to
            // stay rejected here.
            if (wallPanels == null || wallPanels.Count <= 0) return;

            // find the actual wall panel objects inside the wall model
            var wallPanelsToPaste = new List<WallPanel>();
            foreach (var panel in wallPanels)
            {
                var foundPanel = WallData.WallPanels.Find((w) => w.Id == panel.Id);
                // One clipboard panel missing from the wall aborts the whole paste, with nothing
                // added.
                if (foundPanel == null) return;
                wallPanelsToPaste.Add(foundPanel);
            }

            // calculate the bounding rectangle with arbitrary height and width values
            // the bounding rect is the area which contains all wall panels as they are copied
            var boundingSelectionRectangle = new Rect(double.MaxValue, double.MaxValue, 0.0, 0.0);
            // Inside this loop Width and Height hold the furthest right and bottom edges, not
            // sizes; the subtraction below turns them into sizes. Example: panels at (10,20) and
            // (200,20), each 100x50, give right 300 and bottom 70, so the rect ends up at (10,20)
            // sized 290x50.
            foreach (var wallPanel in wallPanelsToPaste)
            {
                var newWidth = wallPanel.X + wallPanel.Width;
                if (newWidth > boundingSelectionRectangle.Width)
                {
                    boundingSelectionRectangle.Width = newWidth;
                }

                var newHeight = wallPanel.Y + wallPanel.Height;
                if (newHeight > boundingSelectionRectangle.Height)
                {
                    boundingSelectionRectangle.Height = newHeight;
                }
                if (wallPanel.X < boundingSelectionRectangle.X)
                    boundingSelectionRectangle.X = wallPanel.X;
                if (wallPanel.Y < boundingSelectionRectangle.Y)
                    boundingSelectionRectangle.Y = wallPanel.Y;
            }

            // calculate the final bounding rectangle
            boundingSelectionRectangle.Width -= boundingSelectionRectangle.X;
            boundingSelectionRectangle.Height -= boundingSelectionRectangle.Y;

            // construct the translation vector
            // move every panel by the translation vector to keep their relative distances
            var translation = CalculateTranslationPasteVector(boundingSelectionRectangle);

            // now move the selected panels
            var moved = wallPanelsToPaste.Select((wallPanel) => (WallPanel)wallPanel.Clone()).ToList();
            // One vector is applied to every copy so their spacing is kept; the shift is decided
            // on the group's top-left corner alone.
            foreach (var wallPanel in moved)
            {
                // Copies get a new Id and lose the network link, since AssignNetworkConfiguration
                // keeps a configuration on one panel only.
                wallPanel.Id = Guid.NewGuid().ToString();
                wallPanel.NetworkConfigurationId = WallPanel.UnassignedNetworkConfigurationId;
                wallPanel.PlayerName = GetUniquePlayerName();
                wallPanel.X += translation.X;
                wallPanel.Y += translation.Y;
                        
                // Adding each copy before the next iteration calls GetUniquePlayerName is what
                // keeps the pasted names distinct from each other.
                WallData.WallPanels.Add(wallPanel);

                var networkConfigurations = DataController.NetworkData.NetworkConfigurations.Clone();
                var data = (WallData)WallData.Clone();
                RaiseWallPanelAddedEvent(new WallPanelAddedEventArgs()
                {
                    WallPanel = (WallPanel)wallPanel.Clone(),
                    NetworkConfigurations = networkConfigurations,
                    WallData = data
                });
            }
        }
        /// <summary>
        /// Calculate Translation Paste Vector
        /// This method calculates the translation vector, which has to be applied to a rectangle
        /// before it can be placed on the wall.
        /// The rect is shifted step by step as long as a wall panel sits at its position,
        /// but never beyond the right and lower edge of the wall
        /// </summary>
        /// <param name="selectionRectangle">Selection rectangle</param>
        /// <returns>The calculated translation vector, to be applied to the section rectangle coordinates</returns>
        private Vector CalculateTranslationPasteVector(Rect selectionRectangle)
        {
            var movedSelectionRect = selectionRectangle;
            var desiredX = movedSelectionRect.X;
            var desiredY = movedSelectionRect.Y;
            var xEndZone = WallData.Wall.Width - movedSelectionRect.Width;
            var yEndZone = WallData.Wall.Height - movedSelectionRect.Height;

            // Only an exact top-left match counts as occupied; panels overlapping the rect at
            // other positions do not. Each step moves 10 units right and 10 down, clamped to the
            // last position where the rect still fits. Example: wall 1000x500, rect at (0,0) sized
            // 100x50, panels at (0,0) and (10,10) give the vector (20,20).
            while (WallData.WallPanels.Exists((w) => w.X == desiredX && w.Y == desiredY))
            {
                desiredX += 10.0;
                if (desiredX > xEndZone)
                    desiredX = xEndZone;

                desiredY += 10.0;
                if (desiredY > yEndZone)
                    desiredY = yEndZone;

                // Once both coordinates sit at their end zones the loop stops even if that spot is
                // taken, so the result can coincide with an existing panel.
                if (desiredX >= xEndZone && desiredY >= yEndZone)
                    break;
            }

            // Clamping again covers a start position already past the end zones, where the loop
            // never runs.
            movedSelectionRect.X = desiredX > xEndZone ? xEndZone : desiredX;
            movedSelectionRect.Y = desiredY > yEndZone ? yEndZone : desiredY;

            return new Vector(movedSelectionRect.X - selectionRectangle.X,
                              movedSelectionRect.Y - selectionRectangle.Y);
        }
        private string GetUniquePlayerName()
        {
            // Picks the lowest free number from 1 up: with numbers 1 and 3 taken, 2 is used.
            var number = 1;
            var sb = new StringBuilder();
            sb.Append(WallPanel.DefaultPlayerNamePrefix);
            sb.Append(number);
            while (WallData.WallPanels.Exists((w) => w.PlayerName == sb.ToString()))
            {
                number += 1;

                sb.Clear();
                sb.Append(WallPanel.DefaultPlayerNamePrefix);
                sb.Append(number);
            }

            return sb.ToString();
        }
        #endregion

        #region "update wall panel"
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void UpdateWallPanel(WallPanel panel)
        {
            // find panel
            var foundPanel = WallData.WallPanels.Find((w) => w.Id == panel.Id);
            if (foundPanel == null) return;

            // clone the panel so we can make some changes 
            var newPanel = (WallPanel)panel.Clone();

            // apply rounding to pitch size
            newPanel.Width = Math.Floor(newPanel.Width / newPanel.Pitch) * newPanel.Pitch;
            // Sizes are floored to whole pitches: width 105 with pitch 10 becomes 100. A panel
            // smaller than one pitch floors to 0 and is rejected below. A pitch of 0 gives NaN
            // here, which the pitch < 1 test still rejects.
            newPanel.Height = Math.Floor(newPanel.Height / newPanel.Pitch) * newPanel.Pitch;
            newPanel.X = Math.Round(newPanel.X, 0);
            newPanel.Y = Math.Round(newPanel.Y, 0);                    

            // bail if the width or height is less than the pitch since pitch should be square
            // also make sure the pitch is at least 1
            if (newPanel.Width < newPanel.Pitch ||
                newPanel.Height < newPanel.Pitch ||
                newPanel.Pitch < 1)
            {
                // A rejected edit still raises the update event with the stored, unchanged panel
                // so listeners can fall back to it.
                RaiseWallPanelUpdatedEvent(new WallPanelUpdatedEventArgs
                {
                    WallPanel = (WallPanel)foundPanel.Clone(),
                    WallData = (WallData)WallData.Clone()
                });
                return;
            }

            // make sure the wall panel doesnt go outside the bounds of the wall            
            newPanel.Width = Math.Min(newPanel.Width, WallData.Wall.Width);
            // Size is capped first so that wall size minus panel size is not negative; X and Y
            // then land in [0, wall - size]. Example: wall 1000 wide, panel 300 wide at X 800 ends
            // at X 700. Capping does not re-apply the pitch rounding.
            newPanel.Height = Math.Min(newPanel.Height, WallData.Wall.Height);
            newPanel.X = Math.Max(0.0, newPanel.X);
            newPanel.Y = Math.Max(0.0, newPanel.Y);
            newPanel.X = Math.Min(newPanel.X, WallData.Wall.Width - newPanel.Width);
            newPanel.Y = Math.Min(newPanel.Y, WallData.Wall.Height - newPanel.Height);
                       
            // update panel
            WallPanel.Update(newPanel, foundPanel);

            RaiseWallPanelUpdatedEvent(new WallPanelUpdatedEventArgs
            {
                WallPanel = (WallPanel)foundPanel.Clone(),
                WallData = (WallData)WallData.Clone()
            });
        }
        #endregion

        #region "assign network configuration"
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void AssignNetworkConfiguration(WallPanel panel, NetworkConfiguration configuration)
        {
            if (configuration == null || panel == null) return;

            var wallPanel = WallData.WallPanels.Find((p) => p.Id == panel.Id);
            if (wallPanel == null) return;

            // ensure network configuration is also existing
            var link = DataController.NetworkData.NetworkConfigurations.Find((c) => c.Id == configuration.Id);

            // bail if the network configuration doesnt exist
            if (link == null) return;

            // now the network configuration is proven to exist and the wall panel is part of wall data
            // --> everything ok, start the assignment process

            // unlink wallpanel from the old network configuration
            DataController.LinkWallPanelOnNetworkConfiguration(wallPanel.NetworkConfigurationId, null);

            // unassign any old wall panel which is related to the targeted network configuration
            var associated = WallData.WallPanels.FindAll((p) => p.NetworkConfigurationId == configuration.Id);
            // A configuration drives one panel only: any panel already holding it is unlinked
            // first, including this panel if it already had it.
            foreach (var assoc in associated)
            {
                UnassignNetworkConfiguration(assoc);
            }

            // link wallpanel with network configuration
            DataController.LinkWallPanelOnNetworkConfiguration(link.Id, wallPanel.Id);
            // The link is written on both sides: in DataController above, and as the panel's
            // configuration id here.
            SetNetworkConfigurationIdOnWallPanel(panel, link.Id);

            DataController.IdentifyPlayer(link.Id);

            // Runs after linking so the panel picks up the newly linked player's resolution.
            AutoCorrectWallPanel(panel);
        }
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void UnassignNetworkConfiguration(WallPanel panel)
        {
            if (panel == null) return;

            var wallPanel = WallData.WallPanels.Find((p) => p.Id == panel.Id);
            if (wallPanel == null) return;

            // Unlinks using the stored panel's configuration id, not the argument's.
            DataController.LinkWallPanelOnNetworkConfiguration(wallPanel.NetworkConfigurationId, null);
            SetNetworkConfigurationIdOnWallPanel(panel, WallPanel.UnassignedNetworkConfigurationId);
        }
        /// <summary>
        /// Sets only the panel side of the link; it makes no DataController call and carries no
        /// undo or project-changed attributes.
        /// </summary>
        public void LinkNetworkConfigurationOnWallPanel(string wallPanelId, int networkConfigurationId)
        {
            var panel = WallData.WallPanels.Find((w) => w.Id == wallPanelId);
            if (panel == null) return;
            SetNetworkConfigurationIdOnWallPanel(panel, networkConfigurationId);
        }
        /// <summary>
        /// Changes go to the stored panel found by Id, never to the passed object.
        /// </summary>
        private void SetNetworkConfigurationIdOnWallPanel(WallPanel panel, int networkConfigurationId)
        {
            if (panel == null) return;

            // retrieve the wall panel from wall data by lookup over id
            var wallPanel = WallData.WallPanels.Find((w) => w.Id == panel.Id);
            if (wallPanel == null) return;

            // make changes and raise update event
            wallPanel.NetworkConfigurationId = networkConfigurationId;
            RaiseWallPanelUpdatedEvent(new WallPanelUpdatedEventArgs
            {
                WallPanel = (WallPanel)wallPanel.Clone(),
                WallData = (WallData)WallData.Clone()
            });
        }
        #endregion

        #region "update wall"
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void UpdateWall(SELVEVIK.Models.Wall wall)
        {
            // Non-positive sizes are ignored, but WallUpdated still fires with the current wall so
            // listeners can fall back to it.
            if (wall.Width > 0.0 && wall.Height > 0.0)
            {
                WallData.Wall = (SELVEVIK.Models.Wall)wall.Clone();

                // update wall to biggest necessary size, to support all wall panels and avoid the "hangover effect" 
                // (which is caused when all wall panels are located inside the wall, 
                // but wall panels are still sticking out over the edges of the wall itself)
                var maxWidth = WallData.WallPanels.Aggregate(0.0, (current, wallPanel) => Math.Max(current, wallPanel.X + wallPanel.Width));
                // The seed of 0 means a wall without panels never grows. Example: a panel at X 900
                // with width 200 makes a 1000-wide wall 1100 wide.
                var maxHeight = WallData.WallPanels.Aggregate(0.0, (current, wallPanel) => Math.Max(current, wallPanel.Y + wallPanel.Height));
                if (WallData.Wall.Width < maxWidth)
                {
                    WallData.Wall.Width = maxWidth;
                }
                if (WallData.Wall.Height < maxHeight)
                {
                    WallData.Wall.Height = maxHeight;
                }
            }
            RaiseWallUpdatedEvent(new WallUpdatedEventArgs
            {
                Wall = (SELVEVIK.Models.Wall)WallData.Wall.Clone(),
                WallData = (WallData)WallData.Clone()
            });
        }
        #endregion

        #region "import wall data"
        /// <summary>
        /// Import wall
        /// </summary>
        /// <param name="wallData"></param>
        [ProjectChanged]
        public void ImportWallData(WallData wallData)
        {
            // Imports carry no Memento attribute, unlike the other edits.
            if (WallData.Wall != null)
            {
                RaiseWallRemovedEvent(new WallRemovedEventArgs
                {
                    WallData = (WallData)WallData.Clone()
                });
            }

            // use cloned values from wallData
            if (wallData == null)
            {
                // This replaces the WallData instance, so references taken from the WallData
                // property before an import no longer follow later changes.
                WallData = new WallData();
            }
            else
            {
                WallData.Wall = (SELVEVIK.Models.Wall)wallData.Wall.Clone();
            }
                      
            // Clearing after both branches means NewWallCreated always reports an empty wall;
            // panels then follow with one WallPanelAdded each, every snapshot holding the panels
            // added so far.
            WallData.WallPanels.Clear();

            RaiseNewWallCreatedEvent(new NewWallCreatedEventArgs
            {
                Wall = (SELVEVIK.Models.Wall)WallData.Wall.Clone(),
                WallData = (WallData)WallData.Clone()
            });

            // update added event and send wall data copy to ui for each wall panel which is supposed to be imported
            if (wallData != null)
            {
                // One configuration snapshot is shared by every panel's added event.
                var networkConfigurations = DataController.NetworkData.NetworkConfigurations.Select((c) => (NetworkConfiguration)c.Clone()).ToList();
                foreach (var panel in wallData.WallPanels)
                {
                    WallData.WallPanels.Add((WallPanel)panel.Clone());
                    RaiseWallPanelAddedEvent(new WallPanelAddedEventArgs
                    {
                        WallPanel = (WallPanel)panel.Clone(),
                        WallData = (WallData)WallData.Clone(),
                        NetworkConfigurations = networkConfigurations
                    });
                }

                // link network configurations #1 / cleanup
                foreach (var panel in wallData.WallPanels.Where((p) => p.NetworkConfigurationId > WallPanel.UnassignedNetworkConfigurationId))
                {
                    // link network configurations #2
                    var foundLink = DataController.NetworkData.NetworkConfigurations.Find((n) => n.Id == panel.NetworkConfigurationId);
                    // Only ids above UnassignedNetworkConfigurationId count as assigned; those
                    // naming no current configuration are reset instead of linked.
                    if (foundLink == null)
                    {
                        SetNetworkConfigurationIdOnWallPanel(panel, WallPanel.UnassignedNetworkConfigurationId);
                        continue;
                    }

                    DataController.LinkWallPanelOnNetworkConfiguration(panel.NetworkConfigurationId, panel.Id);
                }
            }
        }

        #endregion

        #region "remove wall panel"
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void RemoveWallPanel(WallPanel panelToRemove)
        {
            if (panelToRemove == null) return;

            var foundPanels = WallData.WallPanels.FindAll((p) => p.Id == panelToRemove.Id);
            // FindAll collects into a separate list, so removing inside the loop is allowed, and
            // duplicates sharing an Id are all removed.
            foreach (var panel in foundPanels)
            {
                WallData.WallPanels.Remove(panel);

                DataController.LinkWallPanelOnNetworkConfiguration(panel.NetworkConfigurationId, null);

                RaiseWallPanelRemovedEvent(new WallPanelRemovedEventArgs
                {
                    WallPanel = (WallPanel)panel.Clone(),
                    WallData = (WallData)WallData.Clone()
                });
            }
        }

        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void RemoveWallPanels(IEnumerable<WallPanel> panelsToRemove)
        {
            if (panelsToRemove == null) return;
            // Must not be given WallData.WallPanels itself: RemoveWallPanel removes from that list
            // while it is being enumerated, which throws InvalidOperationException.
            foreach (var panel in panelsToRemove)
            {
                RemoveWallPanel(panel);
            }
        }
        #endregion

        #region "autocorrection"
        /// <summary>
        /// Auto Correct Wall Panels
        /// This will auto correct all given wall panels in the sense of wall panel width and height size, based on the assigned network configuration
        /// </summary>
        /// <param name="panels">Wall panels to correct</param>
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        [ProjectChanged(AspectPriority = 2)]
        public void AutoCorrectWallPanels(IEnumerable<WallPanel> panels)
        {
            if (panels == null) return;
            foreach (var panel in panels)
            {
                AutoCorrectWallPanel(panel);
            }
        }
        /// <summary>
        /// Auto Correct Wall Panel
        /// This will auto correct the given wall panel in the sense of wall panel width and height size, based on the assigned network configuration
        /// </summary>
        /// <param name="panel">Wall panel to correct</param>
        [ProjectChanged(AspectPriority = 2)]
        [SELVEVIK.Controllers.Memento.Memento(AspectPriority = 1)]
        public void AutoCorrectWallPanel(WallPanel panel)
        {
            NetworkConfiguration config;

            // skip null values
            if (panel == null) return;

            // find wall panel in wall panels, pass over only if we really want to correct the wall panel
            var foundPanel = WallData.WallPanels.Find((p) => p.Id == panel.Id);
            if (foundPanel == null) return;
            // Unlinked panels and players without a known resolution (Size.Empty) keep their
            // current values.
            if (!foundPanel.IsNetworkConfigurationAssigned) return;
            config = DataController.NetworkData.NetworkConfigurations.Find((c) => c.Id == foundPanel.NetworkConfigurationId);
            if (config == null) return;
            if (config.Dimension == Size.Empty) return;

            // correct to resolution for whole network configuration
            foundPanel.WidthInLeds = config.Dimension.Width;
            // Setting the LED counts also sets Width and Height (count * pitch); the position stays.
            foundPanel.HeightInLeds = config.Dimension.Height;

            // trigger update
            RaiseWallPanelUpdatedEvent(new WallPanelUpdatedEventArgs
            {
                WallData = (WallData)WallData.Clone(),
                WallPanel = (WallPanel)foundPanel.Clone()
            });
        }
        #endregion

        #region "OnXXX methods"
        /// <summary>
        /// On wall panel added to wall
        /// </summary>
        /// <param name="e"></param>
        private void RaiseWallPanelAddedEvent(WallPanelAddedEventArgs e)
        {
            // Invoke the WallPanelAdded Event
            var handler = WallPanelAdded;
            // Testing the local copy keeps an unsubscribe between the check and the call from
            // invoking null.
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// On wall panel updated
        /// </summary>
        /// <param name="e"></param>
        private void RaiseWallPanelUpdatedEvent(WallPanelUpdatedEventArgs e)
        {
            // Invoke the WallPanelUpdated Event
            var handler = WallPanelUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// On new wall created
        /// </summary>
        /// <param name="e"></param>
        private void RaiseNewWallCreatedEvent(NewWallCreatedEventArgs e)
        {
            // Invoke the NewWall Event
            var handler = NewWallCreated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// On wall updated
        /// </summary>
        /// <param name="e"></param>
        private void RaiseWallUpdatedEvent(WallUpdatedEventArgs e)
        {
            var handler = WallUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// On wall removed
        /// </summary>
        /// <param name="e"></param>
        private void RaiseWallRemovedEvent(WallRemovedEventArgs e)
        {
            var handler = WallRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// On wall panel removed
        /// </summary>
        /// <param name="e"></param>
        private void RaiseWallPanelRemovedEvent(WallPanelRemovedEventArgs e)
        {
            var handler = WallPanelRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion
    }
}
