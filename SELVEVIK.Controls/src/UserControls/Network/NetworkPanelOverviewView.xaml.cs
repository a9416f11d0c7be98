/*
 * Shows the network configurations reported by the main controller in two sorted, filtered views
 * over one shared collection: revision 3.0.0 and above in one view, anything older in the other.
 * Controller events add, remove, update or change the authentication state of rows by matching
 * their Id, and every add, remove and update re-derives the warning flags shown by the view.
 * Buttons and commands open modal windows whose outcome reaches the controller, and the list
 * changes only when the controller raises its events back. Discovery events toggle a busy
 * indicator, and a network address change raises a warning flag that a command clears.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using AutoMapper;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Player;
using SELVEVIK.Controls.Windows;
using SELVEVIK.Models;
using Telerik.Windows.Controls;

#endregion

namespace SELVEVIK.Controls.UserControls.Network
{
    public partial class NetworkPanelOverviewView : UserControl
    {
        /// <summary>
        /// Backing collection for both filtered views below; the constructor creates it once and
        /// later code adds and removes rows in place, so replacing the instance would leave the
        /// views pointing at the old collection.
        /// </summary>
        public static readonly DependencyProperty NetworkConfigurationsProperty = DependencyProperty.Register(
            "NetworkConfigurations",
            typeof(ObservableCollection<NetworkConfigurationViewModel>),
            typeof(NetworkPanelOverviewView), new UIPropertyMetadata(null));

        /// <summary>
        /// View of rows whose revision is at least 3.0.0, sorted by Role and then Name.
        /// </summary>
        public static readonly DependencyProperty SupportedNetworkConfigurationsProperty =
            DependencyProperty.Register(
                "SupportedNetworkConfigurations",
                typeof(CollectionViewSource),
                typeof(NetworkPanelOverviewView),
                new PropertyMetadata(null));

        /// <summary>
        /// View of rows whose revision is below 3.0.0, with the same sort as the supported view.
        /// </summary>
        public static readonly DependencyProperty UnsupportedNetworkConfigurationsProperty =
            DependencyProperty.Register(
                "UnsupportedNetworkConfigurations",
                typeof(CollectionViewSource),
                typeof(NetworkPanelOverviewView),
                new PropertyMetadata(null));

        /// <summary>
        /// True while any authenticated configuration lacks factory data; recomputed by
        /// CheckForWarnings.
        /// </summary>
        public static readonly DependencyProperty HasWarningsProperty = DependencyProperty.Register(
            "HasWarnings",
            typeof(bool),
            typeof(NetworkPanelOverviewView), new UIPropertyMetadata(false));

        /// <summary>
        /// True while any authenticated configuration needs an update; recomputed by
        /// CheckForUpdatablePanels.
        /// </summary>
        public static readonly DependencyProperty AreUpdatablePanelsProperty = DependencyProperty.Register(
            "AreUpdatablePanels",
            typeof(bool),
            typeof(NetworkPanelOverviewView),
            new PropertyMetadata(false));

        /// <summary>
        /// Mirrors whether the unsupported view holds any row, so the layout can show or hide that
        /// section.
        /// </summary>
        public static readonly DependencyProperty HasUnsupportedNetworkConfigurationsProperty =
            DependencyProperty.Register("HasUnsupportedNetworkConfigurations", typeof(bool),
                typeof(NetworkPanelOverviewView),
                new PropertyMetadata(false));

        /// <summary>
        /// Command whose parameter must be the row's view model; any other parameter is ignored.
        /// </summary>
        public static readonly DependencyProperty UpdateConfigurationProperty = DependencyProperty.Register(
            "UpdateConfiguration",
            typeof(DelegateCommand),
            typeof(NetworkPanelOverviewView), new PropertyMetadata(null));

        /// <summary>
        /// Set by a network address change and cleared only by RemoveNetworkSwitchedWarning.
        /// </summary>
        public static readonly DependencyProperty HasNetworkConnectionChangedProperty =
            DependencyProperty.Register("HasNetworkConnectionChanged", typeof(bool), typeof(NetworkPanelOverviewView),
                new PropertyMetadata(false));

        public static readonly DependencyProperty RemoveNetworkSwitchedWarningProperty =
            DependencyProperty.Register("RemoveNetworkSwitchedWarning", typeof(DelegateCommand),
                typeof(NetworkPanelOverviewView),
                new PropertyMetadata(null));

        public ObservableCollection<NetworkConfigurationViewModel> NetworkConfigurations
        {
            get { return (ObservableCollection<NetworkConfigurationViewModel>)GetValue(NetworkConfigurationsProperty); }
            set { SetValue(NetworkConfigurationsProperty, value); }
        }

        public CollectionViewSource SupportedNetworkConfigurations
        {
            get { return (CollectionViewSource)GetValue(SupportedNetworkConfigurationsProperty); }
            set { SetValue(SupportedNetworkConfigurationsProperty, value); }
        }

        public CollectionViewSource UnsupportedNetworkConfigurations
        {
            get { return (CollectionViewSource)GetValue(UnsupportedNetworkConfigurationsProperty); }
            set { SetValue(UnsupportedNetworkConfigurationsProperty, value); }
        }

        public bool HasWarnings
        {
            get { return (bool)GetValue(HasWarningsProperty); }
            set { SetValue(HasWarningsProperty, value); }
        }

        public bool AreUpdatablePanels
        {
            get { return (bool)GetValue(AreUpdatablePanelsProperty); }
            set { SetValue(AreUpdatablePanelsProperty, value); }
        }

        public bool HasUnsupportedNetworkConfigurations
        {
            get { return (bool)GetValue(HasUnsupportedNetworkConfigurationsProperty); }
            set { SetValue(HasUnsupportedNetworkConfigurationsProperty, value); }
        }

        public DelegateCommand UpdateConfiguration
        {
            get { return (DelegateCommand)GetValue(UpdateConfigurationProperty); }
            set { SetValue(UpdateConfigurationProperty, value); }
        }

        public bool HasNetworkConnectionChanged
        {
            get { return (bool)GetValue(HasNetworkConnectionChangedProperty); }
            set { SetValue(HasNetworkConnectionChangedProperty, value); }
        }

        public DelegateCommand RemoveNetworkSwitchedWarning
        {
            get { return (DelegateCommand)GetValue(RemoveNetworkSwitchedWarningProperty); }
            set { SetValue(RemoveNetworkSwitchedWarningProperty, value); }
        }

        /// <summary>
        /// Wires the views, commands and controller events; none of this runs in the designer.
        /// </summary>
        public NetworkPanelOverviewView()
        {
            InitializeComponent();
            // In design mode the method returns before the collection, views and commands are
            // created, so they stay null there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            NetworkConfigurations = new ObservableCollection<NetworkConfigurationViewModel>();

            SupportedNetworkConfigurations = new CollectionViewSource { Source = NetworkConfigurations };
            // A null item or any object that is not a configuration view model is rejected, so
            // neither view shows it.
            SupportedNetworkConfigurations.Filter +=
                (s, e) =>
                {
                    var n = e.Item as NetworkConfigurationViewModel;
                    // The filter runs when an item is added or the view is refreshed, not when
                    // Revision changes on an existing row; OnNetworkConfigurationUpdated refreshes
                    // the views for that reason.
                    e.Accepted = n != null && n.Revision >= new Version(3, 0, 0);
                };
            SupportedNetworkConfigurations.SortDescriptions.Add(new SortDescription("Role",
                ListSortDirection.Ascending));
            SupportedNetworkConfigurations.SortDescriptions.Add(new SortDescription("Name",
                ListSortDirection.Ascending));

            UnsupportedNetworkConfigurations = new CollectionViewSource { Source = NetworkConfigurations };
            UnsupportedNetworkConfigurations.Filter +=
                (s, e) =>
                {
                    var n = e.Item as NetworkConfigurationViewModel;
                    // Complement of the supported filter: a row with revision 2.9 lands here and
                    // one with 3.0.0 lands in the supported view.
                    e.Accepted = n != null && n.Revision < new Version(3, 0, 0);
                };
            UnsupportedNetworkConfigurations.SortDescriptions.Add(new SortDescription("Role",
                ListSortDirection.Ascending));
            UnsupportedNetworkConfigurations.SortDescriptions.Add(new SortDescription("Name",
                ListSortDirection.Ascending));

            UpdateConfiguration = new DelegateCommand(OnUpdateConfigurationExecuted);

            RemoveNetworkSwitchedWarning = new DelegateCommand(OnRemoveNetworkSwitchedWarningExecuted);

            // The singleton controller drives every later change to the list, so rows appear only
            // after these handlers are attached.
            MainController.Instance.NetworkConfigurationAdded += OnNetworkConfigurationAdded;
            MainController.Instance.NetworkConfigurationRemoved += OnNetworkConfigurationRemoved;
            MainController.Instance.NetworkConfigurationUpdated += OnNetworkConfigurationUpdated;
            MainController.Instance.DiscoveringPanels += OnDiscoveringPanels;
            MainController.Instance.DiscoveredPanels += OnDiscoveredPanels;
            MainController.Instance.MultipleMastersImportingOnlineSurface += OnMultipleMastersImportingOnlineSurface;
            MainController.Instance.NetworkAddressChanged += OnNetworkAddressChanged;

            MainController.Instance.Authenticating += OnAuthenticating;
            MainController.Instance.Authenticated += OnAuthenticated;
            MainController.Instance.AuthenticatingFailed += OnAuthenticatingFailed;
            MainController.Instance.Unauthenticated += OnUnauthenticated;
        }

        /// <summary>
        /// Only clears the flag; the address change itself is left as it is.
        /// </summary>
        private void OnRemoveNetworkSwitchedWarningExecuted(object obj)
        {
            HasNetworkConnectionChanged = false;
        }


        /// <summary>
        /// Opens the edit window modally; any change it makes returns through the controller's
        /// update event rather than through this method.
        /// </summary>
        private void OnUpdateConfigurationExecuted(object obj)
        {
            var networkConfiguration = obj as NetworkConfigurationViewModel;
            if (networkConfiguration == null)
            {
                return;
            }

            var editNetworkConfigurationWindow =
                new EditNetworkConfigurationWindow(networkConfiguration) { Owner = Application.Current.MainWindow };
            editNetworkConfigurationWindow.ShowDialog();
        }

        private void OnNetworkAddressChanged(object sender, EventArgs eventArgs)
        {
            HasNetworkConnectionChanged = true;
        }

        /// <summary>
        /// Lets the user pick one of several candidate configurations before the online surface is
        /// imported.
        /// </summary>
        private void OnMultipleMastersImportingOnlineSurface(object sender,
            MultipleMastersImportingOnlineSurfaceEventArgs e)
        {
            var networkSelectionWindow = new NetworkSelectionWindow { Owner = Application.Current.MainWindow };
            foreach (var networkConfiguration in e.NetworkConfigurations)
            {
                networkSelectionWindow.SelectableNetworkConfigurations.Add(networkConfiguration);
            }

            var result = networkSelectionWindow.ShowDialog();
            // ShowDialog returns a nullable bool, so a cancelled or closed window (false or null)
            // imports nothing.
            if (result == true)
            {
                MainController.Instance.ImportOnlineSurface(networkSelectionWindow
                    .SelectedNetworkConfiguration);
            }
        }

        private void OnDiscoveringPanels(object sender, EventArgs e)
        {
            EnableBusyIndicator("Searching for panels");
        }

        /// <summary>
        /// Discovery can change which commands may run, so CanExecute is requeried once the search
        /// finishes.
        /// </summary>
        private void OnDiscoveredPanels(object sender, EventArgs e)
        {
            DisableBusyIndicator();
            // Forces WPF to ask every bound command for CanExecute again instead of waiting for
            // the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The new row is not added here; it appears when the controller raises
        /// NetworkConfigurationAdded.
        /// </summary>
        private void OnCreateNewButtonClick(object sender, RoutedEventArgs e)
        {
            var window = new AddNetworkConfigurationWindow { Owner = Application.Current.MainWindow };
            window.ShowDialog();
        }

        /// <summary>
        /// The clicked element's Tag must hold the row's view model; the cast throws if it holds
        /// anything else.
        /// </summary>
        private void OnRowDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            var source = (FrameworkElement)e.Source;
            var viewModel = (NetworkConfigurationViewModel)source.Tag;

            // The view model is mapped back to a model for the controller, and the row goes away
            // only when the removal event comes back.
            MainController.Instance.RemoveNetworkConfiguration(Mapper.Map<NetworkConfiguration>(viewModel));
        }

        private void OnNetworkConfigurationAdded(object sender, NetworkConfigurationAddedEventArgs e)
        {
            // New rows are mapped from the event's model; the ObservableCollection notifies both
            // views, which filter and sort the row in.
            var viewModel = Mapper.Map<NetworkConfigurationViewModel>(e.NetworkConfiguration);
            NetworkConfigurations.Add(viewModel);

            // The newly added row becomes the shared selection before the flags are recomputed.
            SetSelectedItem(viewModel);
            CheckForWarnings();
            CheckForUpdatablePanels();
            CheckForUnsupportedNetworkConfigurations();
        }

        private void OnNetworkConfigurationRemoved(object sender, NetworkConfigurationRemovedEventArgs e)
        {
            // An Id that is not in the list is ignored, which also covers a removal event raised
            // twice.
            var viewModel = NetworkConfigurations.FirstOrDefault(p => p.Id == e.NetworkConfiguration.Id);
            if (viewModel == null)
            {
                return;
            }

            // The selection is chosen from the order the user sees: the supported rows followed by
            // the unsupported rows, each part sorted by Role then Name.
            var unsupportedNetworkConfigurations =
                UnsupportedNetworkConfigurations.View.Cast<NetworkConfigurationViewModel>().ToList();
            var supportedNetworkConfigurations = SupportedNetworkConfigurations.View
                .Cast<NetworkConfigurationViewModel>().ToList();
            supportedNetworkConfigurations.AddRange(unsupportedNetworkConfigurations);

            NetworkConfigurationViewModel newSelectedItem = null;
            // With the removed row as the only entry, nothing is left to select and the selection
            // becomes null.
            if (supportedNetworkConfigurations.Count - 1 > 0)
            {
                // If the removed row is in neither view, IndexOf gives -1, the index is clamped to
                // 0 and the first row is chosen.
                var index = supportedNetworkConfigurations.IndexOf(viewModel);
                // The row above is preferred; removing the first row selects the row below it.
                index--;
                if (index < 0)
                {
                    index = 0;
                }

                // Example with rows A, B, C: removing C gives index 1 and selects B; removing A
                // gives index 0, which is still A, so B at index 1 is selected.
                newSelectedItem = supportedNetworkConfigurations[index] == viewModel ? supportedNetworkConfigurations[index + 1] : supportedNetworkConfigurations[index];
            }

            // The new selection is set while the removed row is still in the collection, and the
            // row is removed afterwards.
            SetSelectedItem(newSelectedItem);
            NetworkConfigurations.Remove(viewModel);

            CheckForWarnings();
            CheckForUpdatablePanels();
            CheckForUnsupportedNetworkConfigurations();
        }

        private void OnNetworkConfigurationUpdated(object sender, NetworkConfigurationUpdatedEventArgs e)
        {
            var viewModel = NetworkConfigurations.FirstOrDefault(p => p.Id == e.NetworkConfiguration.Id);
            if (viewModel == null)
            {
                return;
            }
            // Maps into the existing instance so bindings on this row stay attached instead of the
            // row being replaced.
            Mapper.Map(e.NetworkConfiguration, viewModel);

            // Both views are refreshed because a new revision can move the row between them and a
            // changed Role or Name changes its sort position.
            UnsupportedNetworkConfigurations.View.Refresh();
            SupportedNetworkConfigurations.View.Refresh();

            // These checks run after the refresh so that CheckForUnsupportedNetworkConfigurations
            // reads the re-filtered view.
            CheckForWarnings();
            CheckForUpdatablePanels();
            CheckForUnsupportedNetworkConfigurations();
        }

        /// <summary>
        /// The selection is shared through the SharedDataContext's inner DataContext; with any
        /// other DataContext, or none, this does nothing.
        /// </summary>
        private void SetSelectedItem(NetworkConfigurationViewModel selectedItem)
        {
            var dataContext = DataContext as SharedDataContext;
            if (dataContext != null)
            {
                dataContext.DataContext = selectedItem;
            }
        }

        private void CheckForWarnings()
        {
            // A row counts only when it is authenticated and has no factory data; unauthenticated
            // rows never raise the warning.
            HasWarnings = NetworkConfigurations.Any(n => n.IsAuthenticated && !n.HasFactoryData);
        }

        private void CheckForUpdatablePanels()
        {
            // The & evaluates both operands; with plain booleans the result equals that of &&.
            AreUpdatablePanels = NetworkConfigurations.Any(n => n.IsAuthenticated & n.IsUpdateRequired);
        }

        private void CheckForUnsupportedNetworkConfigurations()
        {
            // Reads the filtered view rather than the backing collection, so it is correct only
            // after the view has seen the latest add, remove or refresh.
            HasUnsupportedNetworkConfigurations = !UnsupportedNetworkConfigurations.View.IsEmpty;
        }

        /// <summary>
        /// Indeterminate because discovery reports no progress, only start and finish.
        /// </summary>
        private void EnableBusyIndicator(string message)
        {
            busyIndicator.IsBusy = true;
            busyIndicator.IsIndeterminate = true;
            busyIndicator.BusyContent = message;
        }

        /// <summary>
        /// BusyContent keeps the old message; the next EnableBusyIndicator call replaces it.
        /// </summary>
        private void DisableBusyIndicator()
        {
            busyIndicator.IsBusy = false;
            busyIndicator.IsIndeterminate = false;
        }

        /// <summary>
        /// Discovery runs only on the adapter the user confirms; progress comes back through the
        /// DiscoveringPanels and DiscoveredPanels events.
        /// </summary>
        private void OnDiscoverPanelsButtonClick(object sender, RoutedEventArgs e)
        {
            var window = new NetworkAdapterSelectionWindow { Owner = Application.Current.MainWindow };
            var result = window.ShowDialog();
            if (result == true)
            {
                MainController.Instance.DiscoverPanels(window.NetworkAdapter);
            }
        }

        /// <summary>
        /// Starting authentication clears any error left over from an earlier attempt so the row
        /// shows only the progress state.
        /// </summary>
        private void OnAuthenticating(object sender, AuthenticationEventArgs e)
        {
            var viewModel = NetworkConfigurations.FirstOrDefault(n => n.Id == e.NetworkConfiguration.Id);
            if (viewModel == null)
            {
                return;
            }

            viewModel.IsAuthenticating = true;
            viewModel.HasAuthenticationError = false;
            viewModel.AuthenticationErrorMessage = null;
        }

        /// <summary>
        /// Success clears both the progress state and any stored error.
        /// </summary>
        private void OnAuthenticated(object sender, AuthenticatedEventArgs e)
        {
            var viewModel = NetworkConfigurations.FirstOrDefault(n => n.Id == e.NetworkConfiguration.Id);
            if (viewModel == null)
            {
                return;
            }

            viewModel.IsAuthenticating = false;
            viewModel.HasAuthenticationError = false;
            viewModel.AuthenticationErrorMessage = null;
        }

        /// <summary>
        /// Failure keeps the controller's reason text so the row can show why authentication
        /// failed.
        /// </summary>
        private void OnAuthenticatingFailed(object sender, AuthenticationFailedEventArgs e)
        {
            var viewModel = NetworkConfigurations.FirstOrDefault(n => n.Id == e.NetworkConfiguration.Id);
            if (viewModel == null)
            {
                return;
            }

            viewModel.IsAuthenticating = false;
            viewModel.HasAuthenticationError = true;
            viewModel.AuthenticationErrorMessage = e.Reason;
        }

        /// <summary>
        /// Losing authentication is shown as an error with a fixed message instead of a reason from
        /// the event.
        /// </summary>
        private void OnUnauthenticated(object sender, AuthenticationEventArgs e)
        {
            var viewModel = NetworkConfigurations.FirstOrDefault(n => n.Id == e.NetworkConfiguration.Id);
            if (viewModel == null)
            {
                return;
            }

            viewModel.IsAuthenticating = false;
            viewModel.HasAuthenticationError = true;
            viewModel.AuthenticationErrorMessage = "Invalid credentials";
        }
    }
}
