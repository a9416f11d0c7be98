/*
 * View model for an upload control. It keeps a local list of upload configurations in step with
 * MainController's network-configuration events, shows only the assigned ones through a filtered
 * view, and offers Upload and Cancel commands. Upload-lifecycle events from the controller set
 * IsUploading, which is passed on to each assigned configuration and makes WPF re-check both
 * commands. The Upload command only starts a save workflow whose finished action is Upload; the
 * content is sent to the panels in OnUploadAction, when the controller raises UploadAction. The
 * constructor subscribes to the controller's events and Dispose removes the same handlers, so
 * Dispose must be called for the controller to stop holding this instance.
 */
using SELVEVIK.Controllers;
using System.ComponentModel;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Models;
using AutoMapper;
using System.Windows.Data;
using System.Collections.ObjectModel;
namespace SELVEVIK.Controls.UserControls.Upload
{
    public class UploaderControlViewModel : INotifyPropertyChanged, IDisposable
    {
        private bool isUploading;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Holds every configuration reported by the controller, whether assigned or not; entries
        /// are matched to events by Id.
        /// </summary>
        private ObservableCollection<UploadConfiguration> networkConfigurations;
        public ObservableCollection<UploadConfiguration> NetworkConfigurations
        {
            get
            {
                return networkConfigurations;
            }
            set
            {
                if (networkConfigurations == value) return;
                networkConfigurations = value;
                OnPropertyChanged("NetworkConfigurations");

            }
        }
        /// <summary>
        /// Filtered view over NetworkConfigurations that accepts only items with IsAssigned set. A
        /// collection view applies its filter when items are added or removed, or on Refresh, so a
        /// change to IsAssigned on an existing item only shows after Refresh.
        /// </summary>
        private CollectionViewSource assignedNetworkConfigurations;
        public CollectionViewSource AssignedNetworkConfigurations
        {
            get
            {
                return assignedNetworkConfigurations;
            }
            set
            {
                if (assignedNetworkConfigurations == value) return;
                assignedNetworkConfigurations = value;
                OnPropertyChanged("AssignedNetworkConfigurations");

            }
        }

        private DelegateCommand upload;
        public DelegateCommand Upload
        {
            get
            {
                return upload;
            }
            set
            {
                if (upload == value) return;
                upload = value;
                OnPropertyChanged("Upload");

            }
        }


        private DelegateCommand cancel;
        public DelegateCommand Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                if (cancel == value) return;
                cancel = value;
                OnPropertyChanged("Cancel");

            }
        }

        private bool hasAssignedPanels;
        public bool HasAssignedPanels
        {
            get
            {
                return hasAssignedPanels;
            }
            set
            {
                if (hasAssignedPanels == value) return;
                hasAssignedPanels = value;
                OnPropertyChanged("HasAssignedPanels");
            }
        }

        public bool IsUploading
        {
            get
            {
                return isUploading;
            }

            set
            {

                if (isUploading == value)
                    return;
                isUploading = value;
                OnPropertyChanged("IsUploading");


                // Makes WPF re-query CanExecute, because both commands depend on this flag.
                CommandManager.InvalidateRequerySuggested();
                if (AssignedNetworkConfigurations == null)
                    return;
                // Copies the items the filter accepts into a list, so only assigned configurations
                // get the flag and unassigned ones keep their previous value.
                var assignedConfigurations = AssignedNetworkConfigurations.View.Cast<UploadConfiguration>().ToList();

                foreach (var configuration in assignedConfigurations)
                {

                    configuration.IsUploading = IsUploading;
                }

            }
        }

        private string message;

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                if (String.Equals(message, value, StringComparison.Ordinal))
                    return;
                message = value;
                OnPropertyChanged("Message");
            }
        }


        public UploaderControlViewModel()
        {
            NetworkConfigurations = new ObservableCollection<UploadConfiguration>();
            AssignedNetworkConfigurations = new CollectionViewSource { Source = NetworkConfigurations };
            AssignedNetworkConfigurations.Filter += (s, e) =>
            {

                // Items that are not UploadConfiguration are rejected rather than throwing.
                var configuration = e.Item as UploadConfiguration;
                e.Accepted = configuration != null && configuration.IsAssigned;
            };
            // Every handler added here is removed in Dispose, in the same order.
            MainController.Instance.NetworkConfigurationAdded += OnNetworkConfigurationAdded;
            MainController.Instance.NetworkConfigurationRemoved += OnNetworkConfigurationRemoved;
            MainController.Instance.NetworkConfigurationUpdated += OnNetworkConfigurationUpdated;
            MainController.Instance.UploadingContent += OnUploadStarted;
            MainController.Instance.UploadedContent += OnUploadFinished;
            MainController.Instance.FailedUploadingContent += OnUploadFailed;
            MainController.Instance.CancelledUploadingContent += OnUploadCancelled;
            MainController.Instance.ProgressUploadingContent += OnUploadProgress;
            MainController.Instance.UploadAction += OnUploadAction;

            CreateCommands();

        }
        private void OnUploadAction(object sender, EventArgs e)
        {
            // Combines three option flags so that project, surface and output are sent in one
            // call.
            MainController.Instance.UploadContentToPanels(UploadOptions.Project | UploadOptions.Surface | UploadOptions.Output);
        }

        private void OnUploadProgress(object sender, ProgressUploadingContentEventArgs e)
        {
            // Progress is matched by Id against every configuration, assigned or not; an Id not in
            // the list is ignored.
            var configuration = NetworkConfigurations.FirstOrDefault(n => n.Id == e.NetworkConfiguration.Id);
            if (configuration == null)
                return;
            configuration.UploadProgress = e.Progress;
        }

        private void OnUploadCancelled(object sender, EventArgs e)
        {
            IsUploading = false;
        }

        private void OnUploadFailed(object sender, FailedUploadingContentEventArgs e)
        {
            IsUploading = false;
        }

        private void OnUploadFinished(object sender, EventArgs eventArgs)
        {

            IsUploading = false;
        }

        private void OnUploadStarted(object sender, UploadingContentEventArgs e)
        {
            IsUploading = true;
        }


        private void CreateCommands()
        {
            Upload = new DelegateCommand(OnUploadExecuted, OnUploadCanExecute, true);
            Cancel = new DelegateCommand(OnCancelExecuted, OnCancelCanExecute, true);


        }

        private bool OnCancelCanExecute(object obj)
        {

            return IsUploading;

        }

        private void OnCancelExecuted(object obj)
        {

            // The flag is cleared at once instead of waiting for CancelledUploadingContent; if
            // that event arrives later, the setter returns early because the value is unchanged.
            MainController.Instance.CancelContentUpload();
            IsUploading = false;
        }

        private bool OnUploadCanExecute(object obj)
        {
            // Filter results are read on every CanExecute query, so the result follows the current
            // assignments.
            var assignedConfigurations = AssignedNetworkConfigurations.View.Cast<UploadConfiguration>().ToList();

            // All returns true for an empty list, so the Count check is what disables Upload when
            // nothing is assigned. With two assigned configurations and one of them disconnected,
            // All is false and the command is disabled.
            return assignedConfigurations.All(n => n.IsAuthorized && n.IsConnected && n.IsSupported) && assignedConfigurations.Count > 0 &&
                   !IsUploading;
        }

        private void OnUploadExecuted(object obj)
        {

            // Upload is requested as the finished action of a save workflow with SaveWanted set,
            // so the project is saved before anything is sent.
            MainController.Instance.ExecuteSaveWorkflow(new SaveWorkflowPackage
            {

                FinishedAction = SaveWorkflowPackage.Action.Upload,
                SaveWanted = true

            });

        }



        private void OnNetworkConfigurationAdded(object sender, NetworkConfigurationAddedEventArgs e)
        {
            // The event's configuration is mapped into a new UploadConfiguration. No check is made
            // for an existing Id, so a repeated Id adds a second entry, and later lookups by Id
            // find only the first match.
            NetworkConfigurations.Add(Mapper.Map<UploadConfiguration>(e.NetworkConfiguration));
            SetHasAssignedPanels();
        }

        private void OnNetworkConfigurationRemoved(object sender, NetworkConfigurationRemovedEventArgs e)
        {


            // A removal for an Id that is not in the list does nothing and leaves
            // HasAssignedPanels unchanged.
            var configuration = NetworkConfigurations.FirstOrDefault(p => p.Id == e.NetworkConfiguration.Id);
            if (configuration == null)
                return;
            NetworkConfigurations.Remove(configuration);
            SetHasAssignedPanels();
        }

        private void OnNetworkConfigurationUpdated(object sender, NetworkConfigurationUpdatedEventArgs e)
        {

            var configuration = NetworkConfigurations.FirstOrDefault(p => p.Id == e.NetworkConfiguration.Id);
            if (configuration == null)
                return;
            // Maps onto the existing instance in place, so bindings to it stay valid. Refresh then
            // re-applies the filter, because IsAssigned may have changed.
            Mapper.Map(e.NetworkConfiguration, configuration);
            AssignedNetworkConfigurations.View.Refresh();
            SetHasAssignedPanels();
        }

        private void SetHasAssignedPanels()
        {
            // Derived from the filtered view, so it is true only while at least one configuration
            // is assigned.
            HasAssignedPanels = !AssignedNetworkConfigurations.View.IsEmpty;
            // A change in assignments can change whether Upload is allowed, so the commands are
            // re-queried.
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// MainController.Instance keeps a delegate to each subscribed handler; this removes those
        /// handlers so this view model no longer receives the controller's events.
        /// </summary>
        public void Dispose()
        {
            MainController.Instance.NetworkConfigurationAdded -= OnNetworkConfigurationAdded;
            MainController.Instance.NetworkConfigurationRemoved -= OnNetworkConfigurationRemoved;
            MainController.Instance.NetworkConfigurationUpdated -= OnNetworkConfigurationUpdated;
            MainController.Instance.UploadingContent -= OnUploadStarted;
            MainController.Instance.UploadedContent -= OnUploadFinished;
            MainController.Instance.FailedUploadingContent -= OnUploadFailed;
            MainController.Instance.CancelledUploadingContent -= OnUploadCancelled;
            MainController.Instance.ProgressUploadingContent -= OnUploadProgress;
            MainController.Instance.UploadAction -= OnUploadAction;
        }
        public virtual void OnPropertyChanged(string propertyName)
        {

            // The handler is read into a local once, so the null check and the call use the same
            // delegate.
            var handler = PropertyChanged;

            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}
