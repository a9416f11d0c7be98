using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SELVEVIK.Controllers;
using SELVEVIK.Models;
using Telerik.Windows.Controls;

namespace SELVEVIK.Controls.Windows
{
    public partial class NetworkAssignmentWindow
    {
        #region Dependency properties

        #region SelectableNetworkConfigurations

        /// <summary>
        /// Bound by the grid's ItemsSource through ElementName; the caller fills it before showing
        /// the window.
        /// </summary>
        public static readonly DependencyProperty SelectableNetworkConfigurationsProperty =
            DependencyProperty.Register("SelectableNetworkConfigurations",
                typeof(ObservableCollection<NetworkConfiguration>), typeof(NetworkAssignmentWindow),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the selectable network configurations.
        /// </summary>
        /// <value>
        /// The selectable network configurations.
        /// </value>
        public ObservableCollection<NetworkConfiguration> SelectableNetworkConfigurations
        {
            get { return (ObservableCollection<NetworkConfiguration>) GetValue(SelectableNetworkConfigurationsProperty); }
            set { SetValue(SelectableNetworkConfigurationsProperty, value); }
        }

        #endregion

        #region WallPanel

        /// <summary>
        /// Panel whose network configuration is being changed; must be set before showing, or the
        /// window neither preselects nor assigns.
        /// </summary>
        public static readonly DependencyProperty WallPanelProperty = DependencyProperty.Register("WallPanel",
                                   typeof (WallPanel), typeof (NetworkAssignmentWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the wall panel.
        /// </summary>
        /// <value>
        /// The wall panel.
        /// </value>
        public WallPanel WallPanel
        {
            get { return (WallPanel) GetValue(WallPanelProperty); }
            set { SetValue(WallPanelProperty, value); }
        }

        #endregion

        #region SelectedNetworkConfiguration

        /// <summary>
        /// Two-way bound to the grid selection; set on load to the configuration the panel already
        /// uses.
        /// </summary>
        public static readonly DependencyProperty SelectedNetworkConfigurationProperty =
            DependencyProperty.Register("SelectedNetworkConfiguration", typeof (NetworkConfiguration),
                typeof (NetworkAssignmentWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the selected network configuration.
        /// </summary>
        /// <value>
        /// The selected network configuration.
        /// </value>
        public NetworkConfiguration SelectedNetworkConfiguration
        {
            get { return (NetworkConfiguration) GetValue(SelectedNetworkConfigurationProperty); }
            set { SetValue(SelectedNetworkConfigurationProperty, value); }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAssignmentWindow" /> class.
        /// </summary>
        public NetworkAssignmentWindow()
        {
            InitializeComponent();
            SelectableNetworkConfigurations = new ObservableCollection<NetworkConfiguration>();

            Loaded += OnLoadedWindow;
        }
        #endregion
        #region Event overrides

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            Loaded -= OnLoadedWindow;
        }

        #endregion
        #region UI Events
        

        /// <summary>
        /// Called when [loaded window].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnLoadedWindow(object sender, RoutedEventArgs e)
        {
            if (WallPanel == null)
            {
                return;
            }

            if (SelectableNetworkConfigurations == null)
            {
                return;
            }

            // Preselects the panel's current configuration; when no Id matches, the result is null
            // and Assign stays disabled.
            var defaultSelection = SelectableNetworkConfigurations.FirstOrDefault(n => n.Id == WallPanel.NetworkConfigurationId);
            SelectedNetworkConfiguration = defaultSelection;
        }

        /// <summary>
        /// Called when [BTN cancel click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnBtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Called when [BTN assign click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnBtnAssignClick(object sender, RoutedEventArgs e)
        {
            // The return value is ignored, so Assign closes with true even when nothing was
            // assigned because WallPanel was null.
            AssignSelection();            
            
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Called when [BTN unassign click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void OnBtnUnassignClick(object sender, RoutedEventArgs e)
        {
            // Unassign does not look at the selection and passes WallPanel as it stands, which may
            // be null.
            MainController.Instance.UnassignNetworkConfiguration(WallPanel);

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Called when [double click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double click on empty space or without a panel keeps the dialog open instead of
            // closing with true.
            if (!AssignSelection())
            {
                return;
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Assigns the selection.
        /// </summary>
        private bool AssignSelection()
        {
            // Reads the grid directly instead of SelectedNetworkConfiguration; both agree through
            // the two-way binding.
            if (listAvailableNetworkConfigurations.SelectedItem == null || WallPanel == null)
            {
                return false;
            }

            MainController.Instance.AssignNetworkConfiguration(WallPanel, (NetworkConfiguration)listAvailableNetworkConfigurations.SelectedItem);
            return true;
        }

        /// <summary>
        /// Called when [selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="selectionChangeEventArgs">The <see cref="SelectionChangeEventArgs"/> instance containing the event data.</param>
        private void OnSelectionChanged(object sender, SelectionChangeEventArgs selectionChangeEventArgs)
        {
            // Keeps Assign disabled until a configuration is selected.
            btnAssign.IsEnabled = listAvailableNetworkConfigurations.SelectedItem != null;
        }
        
        #endregion
    }
}
