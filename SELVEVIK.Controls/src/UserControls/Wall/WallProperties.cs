/*
 * Holds the editable values shown for a wall and for a group of selected wall panels, and writes
 * edits back to their models. Assigning WallPanelControls calls Refresh, which reduces the panels'
 * position and size to one value per field, or null where the panels disagree. Assigning Wall
 * copies its width and height. ChangeWallInformation and ChangePanelInformation push the non-null
 * values back onto the models and pass each updated model to MainController. Each property setter
 * ignores an unchanged value and otherwise notifies PropertyChanged listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SELVEVIK.Controllers;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Wall
{
    public class WallProperties : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Each panel field holds the value shared by every selected panel, or null when the panels
        /// differ or none are selected; when writing back, null means leave that field unchanged on
        /// each panel.
        /// </summary>
        private double? panelX;
        private double? panelY;
        private double? panelWidth;
        private double? panelWidthInLeds;
        private double? panelHeight;
        private double? panelHeightInLeds;

        /// <summary>
        /// Copied from the Wall model whenever Wall is assigned, then edited and written back by
        /// ChangeWallInformation.
        /// </summary>
        private double? wallWidth;
        private double? wallHeight;

        /// <summary>
        /// The selected panels whose common values are shown; assigning a new list recomputes the
        /// panel fields.
        /// </summary>
        private List<WallPanelControl> wallPanelControls;
        private Models.Wall wall;
        #endregion

        #region Properties

        public double? PanelX
        {
            get { return this.panelX; }
            set
            {
                // Nullable.Equals treats two nulls as equal, so clearing a field that is already
                // null raises no notification.
                if (Nullable.Equals(this.panelX, value)) return;
                this.panelX = value;
                this.OnPropertyChanged("PanelX");
                this.RaisePropertyChangedEvent("PanelX");
            }
        }

        public double? PanelY
        {
            get { return this.panelY; }
            set
            {
                if (Nullable.Equals(this.panelY, value)) return;
                this.panelY = value;
                this.OnPropertyChanged("PanelY");
                this.RaisePropertyChangedEvent("PanelY");
            }
        }

        public double? PanelWidth
        {
            get { return this.panelWidth; }
            set
            {
                if (Nullable.Equals(this.panelWidth, value)) return;
                this.panelWidth = value;
                this.OnPropertyChanged("PanelWidth");
                this.RaisePropertyChangedEvent("PanelWidth");
            }
        }

        public double? PanelWidthInLeds
        {
            get { return this.panelWidthInLeds; }
            set
            {
                if (Nullable.Equals(this.panelWidthInLeds, value)) return;
                this.panelWidthInLeds = value;
                this.OnPropertyChanged("PanelWidthInLeds");
                this.RaisePropertyChangedEvent("PanelWidthInLeds");
            }
        }

        public double? PanelHeight
        {
            get { return this.panelHeight; }
            set
            {
                if (Nullable.Equals(this.panelHeight, value)) return;
                this.panelHeight = value;
                this.OnPropertyChanged("PanelHeight");
                this.RaisePropertyChangedEvent("PanelHeight");
            }
        }

        public double? PanelHeightInLeds
        {
            get { return this.panelHeightInLeds; }
            set
            {
                if (Nullable.Equals(this.panelHeightInLeds, value)) return;
                this.panelHeightInLeds = value;
                this.OnPropertyChanged("PanelHeightInLeds");
                this.RaisePropertyChangedEvent("PanelHeightInLeds");
            }
        }

        public double? WallWidth
        {
            get { return this.wallWidth; }
            set
            {
                if (Nullable.Equals(this.wallWidth, value)) return;
                this.wallWidth = value;
                this.OnPropertyChanged("WallWidth");
                this.RaisePropertyChangedEvent("WallWidth");
            }
        }

        public double? WallHeight
        {
            get { return this.wallHeight; }
            set
            {
                if (Nullable.Equals(this.wallHeight, value)) return;
                this.wallHeight = value;
                this.OnPropertyChanged("WallHeight");
                this.RaisePropertyChangedEvent("WallHeight");
            }
        }

        public List<WallPanelControl> WallPanelControls
        {
            get { return this.wallPanelControls; }
            set
            {
                // This is a reference comparison, so adding or removing items in the same list
                // does not trigger Refresh; assign a new list or call Refresh directly.
                if (this.wallPanelControls == value) return;
                this.wallPanelControls = value;
                this.OnPropertyChanged("WallPanelControls");
                this.Refresh();
            }
        }

        public Models.Wall Wall
        {
            get { return this.wall; }
            set
            {
                if (this.wall == value) return;
                this.wall = value;
                this.OnPropertyChanged("Wall");

                // Going through the properties rather than the fields makes WallWidth and
                // WallHeight raise their own notifications.
                this.WallWidth = this.wall.Width;
                this.WallHeight = this.wall.Height;
            }
        }
        #endregion
        #region Methods

        public void Refresh()
        {
            // A null or empty selection clears every panel field, so the editor shows no values.
            if (this.WallPanelControls == null || !this.WallPanelControls.Any())
            {
                this.ResetPanelValues();
                return;
            }

            // The first panel seeds the candidate values; the loop below then checks every panel,
            // including the first, against them.
            var wallPanelControl = this.WallPanelControls.First();

            double? x = wallPanelControl.WallPanel.X;
            double? y = wallPanelControl.WallPanel.Y;
            double? width = wallPanelControl.WallPanel.Width;
            double? widthInLeds = wallPanelControl.WallPanel.WidthInLeds;
            double? height = wallPanelControl.WallPanel.Height;
            double? heightInLeds = wallPanelControl.WallPanel.HeightInLeds;

            foreach (var wpControl in this.WallPanelControls)
            {
                // A field becomes null as soon as one panel differs and stays null, since null
                // never equals a panel's value. Example: panels at X 0 and 100 with Y 50 for both
                // give PanelX null and PanelY 50.
                if (x != wpControl.WallPanel.X) x = null;
                if (y != wpControl.WallPanel.Y) y = null;
                if (width != wpControl.WallPanel.Width) width = null;
                if (widthInLeds != wpControl.WallPanel.WidthInLeds) widthInLeds = null;
                if (height != wpControl.WallPanel.Height) height = null;
                if (heightInLeds != wpControl.WallPanel.HeightInLeds) heightInLeds = null;
            }

            this.PanelX = x;
            this.PanelY = y;
            this.PanelWidth = width;
            this.PanelWidthInLeds = widthInLeds;
            this.PanelHeight = height;
            this.PanelHeightInLeds = heightInLeds;
        }

        public void ChangeWallInformation()
        {
            // A cleared (null) field keeps the model's current width or height.
            this.wall.Width = this.WallWidth ?? this.wall.Width;
            this.wall.Height = this.WallHeight ?? this.wall.Height;

            // The model is changed in place before it is passed on, so the controller receives the
            // edited values.
            MainController.Instance.UpdateWall(this.wall);
        }

        public void ChangePanelInformation()
        {
            foreach (WallPanelControl wpControl in this.WallPanelControls)
            {
                // A non-null X or Y moves every selected panel to the same position; null leaves
                // each panel where it is.
                wpControl.WallPanel.X = this.PanelX ?? wpControl.WallPanel.X;
                wpControl.WallPanel.Y = this.PanelY ?? wpControl.WallPanel.Y;

                // Width is applied only if it is set and differs from the panel's current width;
                // only otherwise is the LED width considered. Example: PanelWidth 200 on a panel
                // already 200 wide, with PanelWidthInLeds 64 against the panel's 32, sets
                // WidthInLeds to 64.
                if (this.PanelWidth != null && wpControl.WallPanel.Width != (this.PanelWidth ?? wpControl.WallPanel.Width)) wpControl.WallPanel.Width = (double) this.PanelWidth;
                else if (this.PanelWidthInLeds != null && wpControl.WallPanel.WidthInLeds != (this.PanelWidthInLeds ?? wpControl.WallPanel.WidthInLeds)) wpControl.WallPanel.WidthInLeds = (double)this.PanelWidthInLeds;

                // Height follows the same rule as width, with Height taking precedence over
                // HeightInLeds.
                if (this.PanelHeight != null && wpControl.WallPanel.Height != (this.PanelHeight ?? wpControl.WallPanel.Height)) wpControl.WallPanel.Height = (double)this.PanelHeight;
                else if (this.PanelHeightInLeds != null && wpControl.WallPanel.HeightInLeds != (this.PanelHeightInLeds ?? wpControl.WallPanel.HeightInLeds)) wpControl.WallPanel.HeightInLeds = (double)this.PanelHeightInLeds;

                // Each panel is passed to the controller separately, once its fields have been
                // updated.
                MainController.Instance.UpdateWallPanel(wpControl.WallPanel);
            }
        }

        /// <summary>
        /// Clears the panel fields through their setters, so listeners are notified of each change.
        /// </summary>
        private void ResetPanelValues()
        {
            this.PanelX = null;
            this.PanelY = null;
            this.PanelWidth = null;
            this.PanelHeight = null;
            this.PanelWidthInLeds = null;
            this.PanelHeightInLeds = null;
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual, so a subclass can react to or redirect change notifications.
        /// </summary>
        public virtual void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void RaisePropertyChangedEvent(string propertyName)
        {
            var e = new PropertyChangedEventArgs(propertyName);
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }
        #endregion
    }
}
