using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.Windows
{
    public partial class NetworkAdapterSelectionWindow
    {
        #region Properties

        /// <summary>
        /// Gets the network adapter.
        /// </summary>
        /// <value>
        /// The network adapter.
        /// </value>
        public AvailableNetworkAdapter NetworkAdapter { get; private set; }

        #endregion
        #region Dependency properties

        public static readonly DependencyProperty AvailableNetworkAdaptersProperty =
            DependencyProperty.Register("AvailableNetworkAdapters", typeof(ObservableCollection<AvailableNetworkAdapter>),
                typeof(NetworkAdapterSelectionWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the available network adapters.
        /// </summary>
        /// <value>
        /// The available network adapters.
        /// </value>
        public ObservableCollection<AvailableNetworkAdapter> AvailableNetworkAdapters
        {
            get { return (ObservableCollection<AvailableNetworkAdapter>) GetValue(AvailableNetworkAdaptersProperty); }
            set { SetValue(AvailableNetworkAdaptersProperty, value); }
        }


        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkAdapterSelectionWindow" /> class.
        /// </summary>
        public NetworkAdapterSelectionWindow()
        {
            // Dialog that lists the computer's network adapters; the caller reads NetworkAdapter
            // after ShowDialog returns true.
            InitializeComponent();

            listAvailableAdapters.SelectionMode = SelectionMode.Single;
            AvailableNetworkAdapters = new ObservableCollection<AvailableNetworkAdapter>();

            // Handlers are attached before the retrieval starts so neither the busy state nor the
            // result is missed.
            MainController.Instance.RetrievingNetworkAdapters += OnRetrievingNetworkAdapters;
            MainController.Instance.RetrievedNetworkAdapters += OnRetrievedNetworkAdapters;

            // Called from the constructor, before the window is shown, so the handlers must
            // tolerate running before Loaded.
            MainController.Instance.RetrieveAvailableNetworkAdapters();
        }

        /// <summary>
        /// Called when [retrieved network adapters].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RetrievedNetworkAdaptersEventArgs"/> instance containing the event data.</param>
        private void OnRetrievedNetworkAdapters(object sender, RetrievedNetworkAdaptersEventArgs e)
        {
            busyIndicator.IsBusy = false;
            busyIndicator.IsIndeterminate = false;

            // Appends to the existing list; a second retrieval result would add duplicates.
            foreach (AvailableNetworkAdapter networkAdapter in e.NetworkAdapters)
            {
                AvailableNetworkAdapters.Add(networkAdapter);
            }

            // A single adapter is chosen automatically, so the window closes without user input
            // and returns true.
            if (AvailableNetworkAdapters.Count == 1)
            {
                listAvailableAdapters.SelectedItem = listAvailableAdapters.Items[0];
                // Passing null args is fine here because OnDoubleClick does not read them.
                OnDoubleClick(this, null);
            }

            // An empty result shows a message and closes without a DialogResult, so ShowDialog
            // returns false and NetworkAdapter stays null.
            if (AvailableNetworkAdapters.Count == 0)
            {
                MessageBox.Show(this, string.Format("Your computer is not connected to any network!{0}{1}Please connect your computer to a network!", Environment.NewLine, Environment.NewLine), "Network", MessageBoxButton.OK, MessageBoxImage.Information);
                Close();
            }
        }

        /// <summary>
        /// Called when [retrieving network adapters].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnRetrievingNetworkAdapters(object sender, EventArgs e)
        {
            busyIndicator.IsBusy = true;
            busyIndicator.IsIndeterminate = true;
            busyIndicator.BusyContent = "Retrieving adapters ...";
        }

        /// <summary>
        /// Called when [BTN cancel click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBtnCancelClick(object sender, RoutedEventArgs e)
        {
            // Cleared so a cancelled dialog never hands back an adapter from an earlier pick.
            NetworkAdapter = null;
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Called when [BTN discover].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBtnDiscover(object sender, RoutedEventArgs e)
        {
            FillSelectedNetworkAdapter();

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Called when [double click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click with nothing selected leaves the dialog open.
            if (listAvailableAdapters.SelectedItem == null)
            {
                return;
            }

            FillSelectedNetworkAdapter();

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Fills the selected network adapter.
        /// </summary>
        private void FillSelectedNetworkAdapter()
        {
            NetworkAdapter = (AvailableNetworkAdapter) listAvailableAdapters.SelectedItem;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The controller is a singleton; detaching keeps it from calling into a closed window.
            MainController.Instance.RetrievingNetworkAdapters -= OnRetrievingNetworkAdapters;
            MainController.Instance.RetrievedNetworkAdapters -= OnRetrievedNetworkAdapters;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the adapter list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="selectionChangedEventArgs">The <see cref="System.Windows.Controls.SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // Discover is enabled only while an adapter is selected.
            btnDiscover.IsEnabled = listAvailableAdapters.SelectedItems.Count > 0;
        }

        #endregion
    }
}
