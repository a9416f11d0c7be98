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

            MainController.Instance.RecentProjectsChanged += (s, e) =>
            {
                this.recentProjects.Items.Clear();
                foreach (var path in e.RecentProjects)
                {
                    this.recentProjects.Items.Add(new MenuItem { Header = path, Command = UserControlCommands.LoadRecentProject, CommandParameter = path, CommandTarget = this.views });
                }
            };
            MainController.Instance.RenderProgressUpdated += (s, e) => this.renderProgress.Value = e.TotalRenderProgress;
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

        private void OnOpenControlPagesClick(object sender, RoutedEventArgs e)
        {
            MainController.Instance.OpenControlPagesAssignedPanels();
        }

        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            this.views.OnAboutClick(sender, e);
        }
    }
}
