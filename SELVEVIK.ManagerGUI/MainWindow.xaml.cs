/*
 * Builds the main window's three screens and connects MainController's events to the
 * recent-projects menu, the render progress bar, the frame preview and message boxes. Only then
 * does it ask the controller to create a project and start its periodic network and version
 * checks. The subscriptions come before those calls so that any event the calls raise already has
 * a handler.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SELVEVIK.Controllers;
using SELVEVIK.Controls;
using SELVEVIK.Controls.UserControls;
using SELVEVIK.Controls.UserControls.ContentManagement;
using SELVEVIK.Controls.UserControls.ContentManagement.Playlists;
using SELVEVIK.Controls.UserControls.Network;
using SELVEVIK.Controls.UserControls.Upload;
using SELVEVIK.Controls.UserControls.Wall;

namespace SELVEVIK.ManagerGUI
{
    /// <summary>
    /// The main window: the three screens in navigation order, then the first project.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // The Surface screen's panel overview and panel container share one SharedDataContext,
            // so a selection made in one is seen by the other.
            var shared = new SharedDataContext();
            this.views.AddApplicationView(new ApplicationView(ViewIdentifier.SurfaceConfigurator)
            {
                Title = "Surface",
                LeftPaneContent = new NetworkPanelOverviewView { DataContext = shared },
                FillPaneContent = new WallEditorControl(),
                BottomPaneContent = new NetworkPanelContainer { DataContext = shared }
            });
            this.views.AddApplicationView(new ApplicationView(ViewIdentifier.ContentManager)
            {
                Title = "Content",
                LeftPaneContent = new InventoryControl(),
                FillPaneContent = new PreviewControl(),
                BottomPaneContent = new PlaylistsView(new PlaylistsViewModel())
            });
            this.views.AddApplicationView(new ApplicationView(ViewIdentifier.Uploader)
            {
                Title = "Upload",
                FillPaneContent = new UploaderControlView(),
                BottomPaneContent = new EmptyBottomPaneControl()
            });

            // The recent-project menu is rebuilt from scratch on every change; each entry sends
            // its path as the parameter of LoadRecentProject to the views control.
            MainController.Instance.RecentProjectsChanged += (s, e) =>
            {
                this.recentProjects.Items.Clear();
                foreach (var path in e.RecentProjects)
                {
                    this.recentProjects.Items.Add(new MenuItem { Header = path, Command = UserControlCommands.LoadRecentProject, CommandParameter = path, CommandTarget = this.views });
                }
            };
            MainController.Instance.RenderProgressUpdated += (s, e) => this.renderProgress.Value = e.TotalRenderProgress;
            MainController.Instance.RenderFrameUpdated += (s, e) => this.ShowFrame(e.Frame);
            MainController.Instance.FinishedRendering += (s, e) => this.EndRendering("Rendering has finished.");
            MainController.Instance.CanceledRendering += (s, e) => this.EndRendering("Rendering was cancelled.");
            MainController.Instance.FailedRendering += (s, e) => this.EndRendering("Rendering failed: " + e.Exception.Message);
            MainController.Instance.FailedFrameGrabbingPlaylistItem += (s, e) => this.Inform(string.Format("Reading the frames of {0} failed: {1}", e.FileLocation, e.Exception.Message));
            // Lists each broken file's location on its own line.
            MainController.Instance.StartRenderingFailed += (s, e) => this.Inform("Rendering cannot start; these files are missing or cannot be decoded:\n" + string.Join("\n", e.BrokenInventoryItems.Select(b => b.InventoryItem.Location)));
            MainController.Instance.NoPanelsOnWall += (s, e) => this.Inform("There are no panels on the wall to render.");
            MainController.Instance.NoPlaylistToRender += (s, e) => this.Inform("There is no playlist with items to render.");
            MainController.Instance.EmptyPlaylistRendering += (s, e) => this.Inform(string.Format("The playlist {0} is empty and is not rendered.", e.Playlist.Name));
            MainController.Instance.InventoryItemImportFailed += (s, e) => this.Inform("The file could not be imported: it is missing or already in the inventory.");
            // Installs only when the user answers Yes; the message shows both the online version
            // and the running version.
            MainController.Instance.NewVersionAvailable += (s, e) =>
            {
                if (MessageBox.Show(this, string.Format("Version {0} is available (this is {1}). Install it now?", e.OnlineVersion, e.ProgramVersion), Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    MainController.Instance.InstallNewVersion();
                }
            };

            MainController.Instance.CreateProject();
            MainController.Instance.CheckPeriodicallyNetworkConfigurations();
            MainController.Instance.CheckNewVersionAvailable();
        }

        private void Inform(string message)
        {
            MessageBox.Show(this, message, Title);
        }

        /// <summary>
        /// Shared by finished, cancelled and failed rendering, so the bar returns to zero in each
        /// case before the message appears.
        /// </summary>
        private void EndRendering(string message)
        {
            this.renderProgress.Value = 0;
            this.Inform(message);
        }

        /// <summary>
        /// Shows a rendered frame on the LED-look preview: its size as the resolution, its pixels as RGB bytes, row by row.
        /// </summary>
        private void ShowFrame(System.Drawing.Bitmap frame)
        {
            // The window disposes each frame it is given once its pixels are copied.
            using (frame)
            {
                var size = new Size(frame.Width, frame.Height);
                // The resolution is assigned only when the frame size changes.
                if (this.renderFrame.Resolution != size)
                {
                    this.renderFrame.Resolution = size;
                }

                // Three bytes per pixel with alpha dropped, so a 4 by 2 frame needs 24 bytes.
                var rgb = new byte[frame.Width * frame.Height * 3];
                // The index i is shared by both loops and advances three per pixel, so pixel (x,
                // y) starts at (y * Width + x) * 3; pixel (1, 1) of a 4-wide frame starts at byte
                // 15.
                for (int y = 0, i = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        var pixel = frame.GetPixel(x, y);
                        rgb[i++] = pixel.R;
                        rgb[i++] = pixel.G;
                        rgb[i++] = pixel.B;
                    }
                }

                this.renderFrame.SetByteData(rgb);
            }
        }

        /// <summary>
        /// Forwards the menu click to MainController.
        /// </summary>
        private void OnOpenControlPagesClick(object sender, RoutedEventArgs e)
        {
            MainController.Instance.OpenControlPagesAssignedPanels();
        }

        /// <summary>
        /// The views control handles the about box.
        /// </summary>
        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            this.views.OnAboutClick(sender, e);
        }
    }
}
