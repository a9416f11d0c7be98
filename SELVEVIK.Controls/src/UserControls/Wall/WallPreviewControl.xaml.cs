/*
 * Draws an outline of a wall as a path: the wall rectangle with every panel cut out of it, plus
 * one rectangle per panel on blurCanvas, and sizes the control to the wall. Each controller wall
 * event assigns its WallData to the WallData dependency property. The change callback rebuilds the
 * geometry, the size and the rectangles. PreviewModeChanged switches between a dimmed look that
 * ignores the mouse and a full, interactive look.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Preview;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Wall
{
    public partial class WallPreviewControl
    {
        /// <summary>
        /// The default is a single WallData in the metadata, shared by every instance that has not
        /// been given its own value.
        /// </summary>
        public static readonly DependencyProperty WallDataProperty =
            DependencyProperty.Register("WallData", typeof(WallData), typeof(WallPreviewControl),
                                        new UIPropertyMetadata(new WallData(), OnWallDataChanged));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(WallPreviewControl),
                                        new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(WallPreviewControl),
                                        new UIPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(WallPreviewControl),
                                        new UIPropertyMetadata(Brushes.White));


        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public WallData WallData
        {
            get { return (WallData)GetValue(WallDataProperty); }
            set { SetValue(WallDataProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public WallPreviewControl()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this)) return;

            // Starts in the preview look, dimmed to a quarter and ignoring the mouse, until
            // PreviewModeChanged switches it to Disabled.
            Opacity = 0.25;
            IsHitTestVisible = false;

            // Every wall event goes through the same WallData setter, so redrawing happens in one
            // place, OnWallDataChanged.
            MainController.Instance.NewWallCreated += OnNewWallCreated;
            MainController.Instance.WallPanelAdded += OnWallPanelAdded;
            MainController.Instance.WallPanelRemoved += OnWallPanelRemoved;
            MainController.Instance.WallUpdated += OnWallUpdated;
            MainController.Instance.WallPanelUpdated += OnWallPanelUpdated;
            MainController.Instance.PreviewModeChanged += OnPreviewModeChanged;
            MainController.Instance.WallRemoved += OnWallRemoved;
        }

        private void OnWallRemoved(object sender, WallRemovedEventArgs e)
        {
            // The event carries the wall data after removal; a null value clears the path.
            WallData = e.WallData;
        }

        /// <summary>
        /// Disabled gives the full look with the mouse; Enabled dims the wall and ignores the
        /// mouse.
        /// </summary>
        private void OnPreviewModeChanged(object sender, PreviewModeChangedEventArgs e)
        {
            switch(e.PreviewMode)
            {
                case PreviewMode.Disabled:
                    Opacity = 1;
                    IsHitTestVisible = true;
                    break;

                case PreviewMode.Enabled:
                    Opacity = 0.25;
                    IsHitTestVisible = false;
                    break;
            }
        }

        void OnWallPanelUpdated(object sender, WallPanelUpdatedEventArgs e)
        {
            WallData = e.WallData;
        }


        private void OnWallUpdated(object sender, WallUpdatedEventArgs e)
        {
            WallData = e.WallData;
        }

        private void OnWallPanelRemoved(object sender, WallPanelRemovedEventArgs e)
        {
            WallData = e.WallData;
        }
        
        private void OnWallPanelAdded(object sender, WallPanelAddedEventArgs e)
        {
            WallData = e.WallData;
        }

        private void OnNewWallCreated(object sender, NewWallCreatedEventArgs e)
        {
            WallData = e.WallData;
        }

        private static void OnWallDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is WallPreviewControl)) return;
            // Compares object references, so assigning the instance already held does not rebuild.
            if (e.NewValue == e.OldValue) return;

            var wallView = (WallPreviewControl)d;

            var wallData = (WallData)e.NewValue;

            // With null data only the path is cleared; Width, Height and the blur rectangles keep
            // their last values.
            if (wallData == null)
            {
                wallView.path.Data = null;
                return;
            }

            wallView.path.Data = CreateWallPath(wallData);

            // Control size comes from the wall, in the same units as the panel coordinates.
            wallView.Width = wallData.Wall.Width;
            wallView.Height = wallData.Wall.Height;
            
            // The rectangles of the previous layout are cleared before the current panels are added.
            wallView.blurCanvas.Children.Clear();
            foreach (WallPanel wallPanel in wallData.WallPanels)
            {
                var r = new Rectangle { Width = wallPanel.Width, Height = wallPanel.Height };
                Canvas.SetTop(r, wallPanel.Y);
                Canvas.SetLeft(r, wallPanel.X);
                wallView.blurCanvas.Children.Add(r);
            }
        }

        /// <summary>
        /// Each loop pass sets the current node's Geometry2 to a panel and wraps that node as
        /// Geometry1 of a new CombinedGeometry. Two panels give ((wall minus p1) minus p2). The
        /// returned outer node has only Geometry1 set and uses the default Union mode. With no
        /// panels it holds just the wall rectangle.
        /// </summary>
        public static Geometry CreateWallPath(WallData wallData)
        {
            var wall = new CombinedGeometry
                           {
                               Geometry1 = new RectangleGeometry
                                               {
                                                   Rect =
                                                       new Rect(0, 0, wallData.Wall.Width, wallData.Wall.Height)
                                               }
                           };


            foreach (WallPanel wallPanel in wallData.WallPanels)
            {
                wall.Geometry2 = new RectangleGeometry
                                     {
                                         Rect = new Rect(wallPanel.X, wallPanel.Y, wallPanel.Width, wallPanel.Height)
                                     };
                // Exclude subtracts Geometry2 from Geometry1, leaving a hole where the panel is.
                wall.GeometryCombineMode = GeometryCombineMode.Exclude;
                // The new node takes the cut wall as its base, so each later panel is cut from the
                // running result.
                wall = new CombinedGeometry { Geometry1 = wall };
            }
            return wall;
        }

    }
}
