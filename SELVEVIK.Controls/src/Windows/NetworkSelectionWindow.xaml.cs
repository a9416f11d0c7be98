using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SELVEVIK.Models;
using Telerik.Windows.Controls;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// Interaction logic for NetworkSelectionWindow.xaml
    /// </summary>
    public partial class NetworkSelectionWindow
    {
        #region Constructors

        /// <summary>
        /// Dialog that lets the user pick one network configuration; the caller reads
        /// SelectedNetworkConfiguration after ShowDialog returns true.
        /// </summary>
        public NetworkSelectionWindow()
        {
            InitializeComponent();

            // Starts with an empty collection so the grid binding and the Loaded handler never see
            // null unless a caller later sets the property to null.
            SelectableNetworkConfigurations = new ObservableCollection<NetworkConfiguration>();

            // Preselection waits for Loaded so a caller can fill or replace
            // SelectableNetworkConfigurations between construction and showing the window.
            Loaded += OnLoadedWindow;
        }

        #endregion
        #region Fields

        /// <summary>
        /// Bound by the grid's ItemsSource through ElementName, so replacing the whole collection
        /// also updates the grid.
        /// </summary>
        public static readonly DependencyProperty SelectableNetworkConfigurationsProperty = DependencyProperty.Register(
                                   "SelectableNetworkConfigurations", typeof (ObservableCollection<NetworkConfiguration>),
                                   typeof (NetworkSelectionWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Two-way bound to the grid's SelectedItem; setting it in code moves the grid selection
        /// and vice versa.
        /// </summary>
        public static readonly DependencyProperty SelectedNetworkConfigurationProperty =
            DependencyProperty.Register("SelectedNetworkConfiguration", typeof (NetworkConfiguration),
                                        typeof (NetworkSelectionWindow), new UIPropertyMetadata(null));

        #endregion
        #region Properties

        public NetworkConfiguration SelectedNetworkConfiguration
        {
            get { return (NetworkConfiguration) GetValue(SelectedNetworkConfigurationProperty); }
            set { SetValue(SelectedNetworkConfigurationProperty, value); }
        }

        public ObservableCollection<NetworkConfiguration> SelectableNetworkConfigurations
        {
            get { return (ObservableCollection<NetworkConfiguration>) GetValue(SelectableNetworkConfigurationsProperty); }
            set { SetValue(SelectableNetworkConfigurationsProperty, value); }
        }

        #endregion
        #region Overrides of Window

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Loaded only fires once per show, so detaching here keeps the window from holding its
            // own handler after it closes.
            Loaded -= OnLoadedWindow;
        }

        #endregion
        #region UI Events

        /// <summary>
        /// Called when [loaded window].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoadedWindow(object sender, RoutedEventArgs e)
        {
            // A caller may assign null to the collection; in that case nothing is preselected.
            if (SelectableNetworkConfigurations == null)
            {
                return;
            }

            // Preselects the first entry so OK works without a click; on an empty list this yields
            // null and OK stays disabled.
            SelectedNetworkConfiguration = SelectableNetworkConfigurations.FirstOrDefault();
        }

        /// <summary>
        /// Called when [cancel click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Called when [double click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double click accepts whatever is selected, even when nothing is, so callers should
            // check SelectedNetworkConfiguration for null.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Called when [selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="selectionChangeEventArgs">The <see cref="SelectionChangeEventArgs"/> instance containing the event data.</param>
        private void OnSelectionChanged(object sender, SelectionChangeEventArgs selectionChangeEventArgs)
        {
            // Keeps OK disabled while nothing is selected, so the OK path only returns true with a
            // selection.
            okButton.IsEnabled = networkConfigurationList.SelectedItem != null;            
        }

        /// <summary>
        /// Called when [ok click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        #endregion
    }
}
