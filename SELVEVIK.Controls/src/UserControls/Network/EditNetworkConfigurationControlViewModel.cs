/*
 * Backs a dialog that edits an existing network configuration. The caller must assign
 * Configuration and fill Name, Address and Port: neither the constructor nor the Configuration
 * setter copies values across. CanUpdateExecute reads Configuration.Id, so Configuration must be
 * set before the command is first queried. Edits stay in this model's own fields until Update
 * runs, which copies them onto the Configuration object, passes it to the MainController singleton
 * and raises Closing. Closing without updating leaves the configuration object untouched.
 */
using System;
using System.Windows;
using System.ComponentModel;
using SELVEVIK.Models;
using SELVEVIK.Common;
using SELVEVIK.Controllers;

namespace SELVEVIK.Controls.UserControls.Network
{
    public class EditNetworkConfigurationControlViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler Closing;

        #endregion

        #region Public Properties

        private DelegateCommand update;
        public DelegateCommand Update
        {
            get { return this.update; }
            set
            {
                if (update == value) return;
                update = value;
                OnPropertyChanged("Update");
            }
        }

        private DelegateCommand requestClose;
        public DelegateCommand RequestClose
        {
            get { return this.requestClose; }
            set
            {
                if (requestClose == value) return;
                requestClose = value;
                OnPropertyChanged("RequestClose");
            }
        }

        private string name;
        public string Name
        {
            get { return this.name; }
            set
            {
                if (string.Equals(this.name, value, StringComparison.Ordinal)) return;
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        private string address;
        public string Address
        {
            get { return this.address; }
            set
            {
                if (string.Equals(this.address, value, StringComparison.Ordinal)) return;
                this.address = value;
                this.OnPropertyChanged("Address");
            }
        }

        private ushort port;
        public ushort Port
        {
            get { return this.port; }
            set
            {
                if (this.port == value) return;
                this.port = value;
                this.OnPropertyChanged("Port");
            }
        }

        /// <summary>
        /// The object being edited; its Id is passed to validation, where the add view model passes
        /// -1 instead.
        /// </summary>
        private NetworkConfiguration configuration;
        public NetworkConfiguration Configuration
        {
            get
            {
                return this.configuration;
            }
            set
            {
                if (this.configuration == value) return;
                this.configuration = value;
                this.OnPropertyChanged("Configuration");
            }
        }

        private string validationMessage;
        public string ValidationMessage
        {
            get { return this.validationMessage; }
            set
            {
                if (string.Equals(this.validationMessage, value, StringComparison.Ordinal)) return;
                this.validationMessage = value;
                this.OnPropertyChanged("ValidationMessage");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the commands are created. Unlike the add model, no defaults are set, so Name and
        /// Address start null and Port at 0 until the caller assigns them.
        /// </summary>
        public EditNetworkConfigurationControlViewModel()
        {
            this.CreateCommands();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
        }

        #endregion

        #region Private Methods

        private void CreateCommands()
        {
            this.Update = new DelegateCommand(OnUpdateExecuted, CanUpdateExecute, true);
            this.RequestClose = new DelegateCommand(OnRequestCloseExecuted, CanRequestCloseExecute, true);
        }

        private bool CanUpdateExecute(object obj)
        {
            // Runs on every can-execute query and needs Configuration set, or the Id read throws.
            // It validates the edited Address and Port together with this configuration's Id and
            // overwrites ValidationMessage with the result.
            Controllers.Network.NetworkConfigurationValidationResult validationResult = Controllers.MainController.Instance.ValidateNetworkConfiguration(this.Address, this.Port, this.Configuration.Id);
            this.ValidationMessage = validationResult.Message;
            return validationResult.Valid;
        }

        private void OnUpdateExecuted(object obj)
        {
            // The values are written onto the Configuration instance before the controller call.
            // Any holder of the same instance sees them even if UpdateNetworkConfiguration then
            // throws.
            this.Configuration.Name = this.Name;
            this.Configuration.Address = this.Address;
            this.Configuration.Port = this.Port;

            MainController.Instance.UpdateNetworkConfiguration(this.Configuration);
            // Closing is raised only after the controller call returns normally.
            this.OnRequestCloseExecuted(this);
        }

        private void OnRequestCloseExecuted(object obj)
        {
            this.RaiseClosingEvent();
        }

        private static bool CanRequestCloseExecute(object obj)
        {
            // Closing is always allowed, so this command is never disabled.
            return true;
        }

        private void RaiseClosingEvent()
        {
            // Local copy guards against a handler being removed between the null check and the
            // call.
            EventHandler handler = Closing;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Virtual so a derived class can add behaviour on each change; the local copy guards
        /// against concurrent unsubscription.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
