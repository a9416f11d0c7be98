/*
 * Backs a dialog for adding a network configuration: Name, Address and Port are bound fields, Add
 * and RequestClose are its commands, and Closing tells the owner to close the view. The
 * constructor creates the commands, then seeds defaults, taking a fresh address from the
 * MainController singleton. Each time the command system asks whether Add may run, the controller
 * validates the current address and port, and its message is copied into ValidationMessage, so the
 * message follows the input. Executing Add hands the values to the controller and then raises
 * Closing, the same path RequestClose takes.
 */
using System;
using System.Windows;
using System.ComponentModel;
using SELVEVIK.Models;
using SELVEVIK.Common;
using SELVEVIK.Controllers;

namespace SELVEVIK.Controls.UserControls.Network
{
    public class AddNetworkConfigurationControlViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Carries no data; subscribers only learn that closing was requested, either after an add
        /// or from RequestClose.
        /// </summary>
        public event EventHandler Closing;

        #endregion

        #region Public Properties

        private DelegateCommand add;
        public DelegateCommand Add
        {
            get { return this.add; }
            set
            {
                if (add == value) return;
                add = value;
                OnPropertyChanged("Add");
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

        /// <summary>
        /// The ushort type bounds the port to 0–65535; any narrower rule is left to
        /// ValidateNetworkConfiguration.
        /// </summary>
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
        /// Commands exist before the defaults are set. Port starts at 80, and the address comes
        /// from the controller so it does not repeat an existing one.
        /// </summary>
        public AddNetworkConfigurationControlViewModel()
        {
            this.CreateCommands();
            this.Name = "NetworkConfiguration";
            this.Port = 80;
            this.Address = MainController.Instance.GetUniqueNetworkConfigurationAddress();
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
            this.Add = new DelegateCommand(OnAddExecuted, CanAddExecute, true);
            this.RequestClose = new DelegateCommand(OnRequestCloseExecuted, CanRequestCloseExecute, true);
        }

        private bool CanAddExecute(object obj)
        {
            // Has a side effect: ValidationMessage is overwritten on each query, so it shows the
            // result for the latest Address and Port. Name is not validated. The -1 is passed as
            // the configuration id, in the slot where the edit view model passes the edited
            // configuration's Id.
            Controllers.Network.NetworkConfigurationValidationResult validationResult = Controllers.MainController.Instance.ValidateNetworkConfiguration(this.Address, this.Port, -1);
            this.ValidationMessage = validationResult.Message;
            return validationResult.Valid;
        }

        private void OnAddExecuted(object obj)
        {
            MainController.Instance.AddNetworkConfiguration(this.Name, this.Address, this.Port);
            // Closing follows the add, so the dialog is asked to close only after
            // AddNetworkConfiguration returns; if that call throws, Closing is not raised.
            this.OnRequestCloseExecuted(this);
        }

        private void OnRequestCloseExecuted(object obj)
        {
            this.RaiseClosingEvent();
        }

        /// <summary>
        /// Closing is always allowed, so this command is never disabled.
        /// </summary>
        private static bool CanRequestCloseExecute(object obj)
        {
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
