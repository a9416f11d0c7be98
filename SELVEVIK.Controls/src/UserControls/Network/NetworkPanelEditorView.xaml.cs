using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Models;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SELVEVIK.Controls.UserControls.Network
{
	/// <summary>
	/// Interaction logic for NetworkPanelEditorView.xaml
	/// </summary>
	public partial class NetworkPanelEditorView : UserControl
	{
		/// <summary>
		/// The form binds to this mapped copy, not to the original. Each handler compares the copy
		/// with the original to decide whether anything needs sending.
		/// </summary>
		public static readonly DependencyProperty EditableConfigurationProperty = DependencyProperty.Register(
			nameof(EditableConfiguration), typeof(NetworkConfigurationViewModel), typeof(NetworkPanelEditorView), new UIPropertyMetadata(null));

		public NetworkConfigurationViewModel EditableConfiguration
		{
			get
			{
				return (NetworkConfigurationViewModel)this.GetValue(EditableConfigurationProperty);
			}

			set
			{
				this.SetValue(EditableConfigurationProperty, value);
			}
		}

		public static readonly DependencyProperty OriginalNetworkConfigurationProperty = DependencyProperty.Register(
			nameof(OriginalNetworkConfiguration), typeof(NetworkConfigurationViewModel), typeof(NetworkPanelEditorView), new PropertyMetadata(null));

		public NetworkConfigurationViewModel OriginalNetworkConfiguration
		{
			get
			{
				return (NetworkConfigurationViewModel)this.GetValue(OriginalNetworkConfigurationProperty);
			}

			set
			{
				this.SetValue(OriginalNetworkConfigurationProperty, value);
			}
		}

		public static readonly DependencyProperty IdentifyProperty = DependencyProperty.Register(
			nameof(Identify), typeof(DelegateCommand), typeof(NetworkPanelEditorView), new PropertyMetadata(null));

		public DelegateCommand Identify
		{
			get
			{
				return (DelegateCommand)this.GetValue(IdentifyProperty);
			}

			set
			{
				this.SetValue(IdentifyProperty, value);
			}
		}

		public static readonly DependencyProperty OpenPanelPageProperty = DependencyProperty.Register(
			nameof(OpenPanelPage), typeof(DelegateCommand), typeof(NetworkPanelEditorView), new PropertyMetadata(null));

		public DelegateCommand OpenPanelPage
		{
			get
			{
				return (DelegateCommand)this.GetValue(OpenPanelPageProperty);
			}

			set
			{
				this.SetValue(OpenPanelPageProperty, value);
			}
		}

		public static readonly DependencyProperty EditProperty = DependencyProperty.Register(
			nameof(Edit), typeof(DelegateCommand), typeof(NetworkPanelEditorView), new PropertyMetadata(null));

		public DelegateCommand Edit
		{
			get
			{
				return (DelegateCommand)this.GetValue(EditProperty);
			}

			set
			{
				this.SetValue(EditProperty, value);
			}
		}

		public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register(
			nameof(IsEditing), typeof(bool), typeof(NetworkPanelEditorView), new PropertyMetadata(false));

		public bool IsEditing
		{
			get
			{
				return (bool)this.GetValue(IsEditingProperty);
			}

			set
			{
				this.SetValue(IsEditingProperty, value);
			}
		}

		public static readonly DependencyProperty SaveNetworkSettingsProperty = DependencyProperty.Register(
			nameof(SaveNetworkSettings), typeof(DelegateCommand), typeof(NetworkPanelEditorView), new PropertyMetadata(null));

		public DelegateCommand SaveNetworkSettings
		{
			get
			{
				return (DelegateCommand)this.GetValue(SaveNetworkSettingsProperty);
			}

			set
			{
				this.SetValue(SaveNetworkSettingsProperty, value);
			}
		}

		public static readonly DependencyProperty SomethingWentWrongProperty = DependencyProperty.Register(
			nameof(SomethingWentWrong), typeof(bool), typeof(NetworkPanelEditorView), new PropertyMetadata(false));

		public bool SomethingWentWrong
		{
			get
			{
				return (bool)this.GetValue(SomethingWentWrongProperty);
			}

			set
			{
				this.SetValue(SomethingWentWrongProperty, value);
			}
		}

		public static readonly DependencyProperty CanChangeModeProperty = DependencyProperty.Register(
			nameof(CanChangeMode), typeof(bool), typeof(NetworkPanelEditorView), new PropertyMetadata(true));

		public bool CanChangeMode
		{
			get
			{
				return (bool)this.GetValue(CanChangeModeProperty);
			}

			set
			{
				this.SetValue(CanChangeModeProperty, value);
			}
		}

		public NetworkPanelEditorView()
		{
			this.InitializeComponent();

			// check if in designer mode to prevent errors
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// Commands, handlers and the MainController subscriptions come after the designer
			// check, so in the designer the buttons have no commands.
			this.CreateCommands();

			this.IsEditing = false;

			this.DataContextChanged += this.OnDataContextSet;

			MainController.Instance.SendingConfigurationToPlayerFailed += this.OnSendingConfigurationToPlayerFailed;
			MainController.Instance.SendingConfigurationToPlayer += this.OnSendingConfigurationToPlayer;
		}

		/// <summary>
		/// Create the commands for the view.
		/// </summary>
		private void CreateCommands()
		{
			this.Identify = new DelegateCommand(this.OnIdentifyExecuted, this.OnIdentifyCanExecute, true);
			this.OpenPanelPage = new DelegateCommand(this.OpenPanelPageExecuted, this.OpenPanelPageCanExecute, true);
			this.Edit = new DelegateCommand(this.OnEditExecuted, this.OnEditCanExecute, true);
			this.SaveNetworkSettings = new DelegateCommand(this.OnSaveNetworkSettingsExecuted, this.OnSaveNetworkSettingsCanExecute, true);
		}

		/// <summary>
		/// Called when the data ontext of the view is set
		/// </summary>
		/// <param name="sender">The sender of the event, the VIEW</param>
		/// <param name="e">The event arguments, containting the new and the old value</param>
		private void OnDataContextSet(object sender, DependencyPropertyChangedEventArgs e)
		{
			// on changes of the wrapper vm inside we will take care of updates
			// it will send us a new network config if it changed
			SharedDataContext oldWrapper = (SharedDataContext)e.OldValue;
			// Both casts throw if the data context is anything other than a SharedDataContext or
			// null.
			SharedDataContext newWrapper = (SharedDataContext)e.NewValue;

			// remove old handler
			if (oldWrapper != null)
			{
				oldWrapper.DataContextChanged -= this.OnNetworkConfigurationChanged;
			}

			// add new handler
			if (newWrapper != null)
			{
				newWrapper.DataContextChanged += this.OnNetworkConfigurationChanged;
			}
		}

		/// <summary>
		/// Called when the network configuration has changed
		/// </summary>
		/// <param name="sender">The sender of the event, the SHARED DATA CONTEXT</param>
		/// <param name="e">Containing the new and the old value</param>
		private void OnNetworkConfigurationChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var newConfig = e.NewValue as NetworkConfigurationViewModel;

			// remove old handler
			if (this.OriginalNetworkConfiguration != null)
			{
				// The handler is detached before the original is replaced, so an earlier panel's
				// configuration stops refreshing this view.
				this.OriginalNetworkConfiguration.PropertyChanged -= this.OnOriginalConfigurationChanged;
			}

			// set new configuration
			this.OriginalNetworkConfiguration = newConfig;

			// add new handler
			if (this.OriginalNetworkConfiguration != null)
			{
				this.OriginalNetworkConfiguration.PropertyChanged += this.OnOriginalConfigurationChanged;
			}

			// only change the editable one when it is an other panel than before
			if (newConfig == null)
			{
				this.IsEditing = false;
				this.EditableConfiguration = null;
			}
			else
			{
				// The same Id means the same panel. The existing copy is kept so edits in progress
				// survive a refresh of the original; while not editing, the re-copy below refreshes it.
				if (this.OriginalNetworkConfiguration == null || this.EditableConfiguration == null || this.OriginalNetworkConfiguration.Id != this.EditableConfiguration.Id)
				{
					// AutoMapper builds a separate copy, so two-way bindings never write into the
					// original.
					this.EditableConfiguration = AutoMapper.Mapper.Map<NetworkConfigurationViewModel>(newConfig);
					this.IsEditing = false;
				}
			}

			// A null argument is enough here. While not editing, this re-copies the original.
			this.OnOriginalConfigurationChanged(this, null);

			this.ClearSomethingWentWrongError();
		}

		/// <summary>
		/// Called when the original config has changed
		/// </summary>
		/// <param name="sender">The sender of the event, the CONFIG</param>
		/// <param name="e">Nothing special</param>
		private void OnOriginalConfigurationChanged(object sender, PropertyChangedEventArgs e)
		{
			// update the twoway binding
			if (!this.IsEditing && this.OriginalNetworkConfiguration != null)
			{
				// While not editing, every property change on the original replaces the whole
				// copy, so the form follows the panel. While editing, changes to the original are
				// not copied.
				this.EditableConfiguration = AutoMapper.Mapper.Map<NetworkConfigurationViewModel>(this.OriginalNetworkConfiguration);
			}
		}

		/// <summary>
		/// Called when the identify command is executed
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		private void OnIdentifyExecuted(object sender)
		{
			// Reached only when OnIdentifyCanExecute passed, which requires a non-null original.
			MainController.Instance.IdentifyPlayer(this.OriginalNetworkConfiguration.Id);
		}

		/// <summary>
		/// Called when the identify command can execute
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <returns>True when its possible to execute</returns>
		private bool OnIdentifyCanExecute(object sender)
		{
			return this.CanChangeSettings();
		}

		/// <summary>
		/// Called when the OpenPanelPage command is executed
		/// </summary>
		/// <param name="obj">Nothing, no binding to any parameter</param>
		private void OpenPanelPageExecuted(object obj)
		{
			Process.Start(
				string.Format(
					"http://{0}:{1}/",
					this.OriginalNetworkConfiguration.Address,
					this.OriginalNetworkConfiguration.Port));
		}

		/// <summary>
		/// Called when the OpenPanelPage command can execute
		/// </summary>
		/// <param name="obj">Nothing, no binding to any parameter</param>
		/// <returns>True when it can execute</returns>
		private bool OpenPanelPageCanExecute(object obj)
		{
			if (this.OriginalNetworkConfiguration == null)
			{
				return false;
			}

			return this.OriginalNetworkConfiguration.IsOnline;
		}

		/// <summary>
		/// Called when the edit command is executed.
		/// </summary>
		/// <param name="obj">Nothing, no binding to edit button</param>
		private void OnEditExecuted(object obj)
		{
			// The ToggleButton's IsChecked binding flips IsEditing. This only takes a fresh copy
			// of the original.
			this.EditableConfiguration = AutoMapper.Mapper.Map<NetworkConfigurationViewModel>(this.OriginalNetworkConfiguration);
		}

		/// <summary>
		/// Called when the edit command can execute.
		/// </summary>
		/// <param name="obj">Nothing, no binding to edit button</param>
		/// <returns>True when it can execute</returns>
		private bool OnEditCanExecute(object obj)
		{
			// Edit stays enabled while editing, so the toggle can be switched off even after the
			// panel goes offline or loses authentication.
			return this.CanChangeSettings() || this.IsEditing;
		}

		/// <summary>
		/// Checks if the panel is online and authenticated.
		/// Used for check of editing or of sending config to panel.
		/// </summary>
		/// <returns>True when configuration can be changed or send to panel</returns>
		private bool CanChangeSettings()
		{
			if (this.OriginalNetworkConfiguration == null)
			{
				return false;
			}

			return this.OriginalNetworkConfiguration.IsOnline && this.OriginalNetworkConfiguration.IsAuthenticated;
		}

		/// <summary>
		/// Called when the name text box loses its focus. Sends name to first panel if changed.
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Containing the old and the new focused element</param>
		private void OnNameChanged(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
		{
			this.ClearNameError();
			// The name is sent on every focus loss or Return, without comparing it to the
			// original. The old name error is cleared first so only the panel's new reply can show
			// one.
			MainController.Instance.SetName(this.EditableConfiguration.Id, this.EditableConfiguration.Name);
		}

		/// <summary>
		/// Called when the role combo box changes. Sets role to panel if changed.
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">Containing the old and the new element</param>
		private void OnRoleChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.EditableConfiguration == null)
			{
				return;
			}

			// check and update mode combo box
			this.CanChangeMode = this.EditableConfiguration.Role != Role.Slave || this.EditableConfiguration.Role == null;

			// if org and edit are same return (no update from twoway binding)
			if (this.EditableConfiguration.Role == this.OriginalNetworkConfiguration.Role)
			{
				return;
			}

			int id = this.EditableConfiguration.Id;

			// A role outside these three cases sends nothing.
			switch (this.EditableConfiguration.Role)
			{
				case Role.Master:
					MainController.Instance.SetPlayerToMaster(id);
					break;

				case Role.Slave:
					MainController.Instance.SetPlayerToSlave(id);
					break;

				case Role.Standalone:
					MainController.Instance.SetPlayerToStandalone(id);
					break;
			}
		}

		/// <summary>
		/// Send the rotation to the player when it has changed.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Containing the new and the old element</param>
		private void OnRotationChecked(object sender, RoutedEventArgs e)
		{
			if (this.EditableConfiguration == null)
			{
				return;
			}

			// if org and edit are same return (no update from twoway binding)
			if (this.EditableConfiguration.Rotation == this.OriginalNetworkConfiguration.Rotation)
			{
				return;
			}

			int id = this.EditableConfiguration.Id;

			// Only 0, 90, 180 and 270 are sent. Any other value is ignored.
			switch (this.EditableConfiguration.Rotation)
			{
				case 0:
					MainController.Instance.SetRotation0(id);
					break;

				case 90:
					MainController.Instance.SetRotation90(id);
					break;

				case 180:
					MainController.Instance.SetRotation180(id);
					break;

				case 270:
					MainController.Instance.SetRotation270(id);
					break;
			}
		}

		/// <summary>
		/// Send the mode to the player when it has changed.
		/// </summary>
		/// <param name="sender">Sender of the event</param>
		/// <param name="e">Containing the new and the old element</param>
		private void OnModeChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.EditableConfiguration == null)
			{
				return;
			}

			// clear an occured error here
			this.ClearModeError();

			// if org and edit are same return (no update from twoway binding)
			if (this.EditableConfiguration.Mode == this.OriginalNetworkConfiguration.Mode)
			{
				return;
			}

			int id = this.EditableConfiguration.Id;

			switch (this.EditableConfiguration.Mode)
			{
				case Mode.Player:
					MainController.Instance.SetModePlayer(id);
					break;

				case Mode.Streaming:
					MainController.Instance.SetModeStreaming(id);
					break;
			}
		}

		/// <summary>
		/// Called for the save commander can execute
		/// </summary>
		/// <param name="obj">Nothing, no binding to any parameter</param>
		/// <returns>True when it can execute</returns>
		private bool OnSaveNetworkSettingsCanExecute(object obj)
		{
			if (this.OriginalNetworkConfiguration == null)
			{
				return false;
			}

			// Save is enabled only when the DHCP flag or one of the three static fields differs
			// from the original. When the original is non-null, the copy is assumed non-null too.
			return this.EditableConfiguration.Dhcp != this.OriginalNetworkConfiguration.Dhcp || this.EditableConfiguration.StaticIp != this.OriginalNetworkConfiguration.StaticIp || this.EditableConfiguration.StaticSubnet != this.OriginalNetworkConfiguration.StaticSubnet || this.EditableConfiguration.StaticGateway != this.OriginalNetworkConfiguration.StaticGateway;
		}

		/// <summary>
		/// Called when the save network settings command is executed.
		/// </summary>
		/// <param name="obj">Nothing, no binding to save button</param>
		private void OnSaveNetworkSettingsExecuted(object obj)
		{
			var result = MessageBox.Show(
				Application.Current.MainWindow,
				"Please note that saving these network settings will cause a reboot of the panel. There is a possibility that the panel cannot be reached afterwards. Please discover when you think the panel is up." +
				"\n\nAre you sure you want to apply these network settings?",
				"Save network settings",
				MessageBoxButton.YesNo,
				MessageBoxImage.Exclamation);

			// Only an explicit No cancels. A YesNo dialog returns either Yes or No.
			if (result == MessageBoxResult.No)
			{
				return;
			}

			// dhcp activated and nothing has changed -> return
			if (this.EditableConfiguration.Dhcp == this.OriginalNetworkConfiguration.Dhcp && this.OriginalNetworkConfiguration.Dhcp)
			{
				return;
			}

			// Static in both copies and all three static fields equal: nothing has changed, so
			// nothing is sent.
			if (this.EditableConfiguration.Dhcp == this.OriginalNetworkConfiguration.Dhcp && !this.OriginalNetworkConfiguration.Dhcp && this.EditableConfiguration.StaticIp == this.OriginalNetworkConfiguration.StaticIp && this.EditableConfiguration.StaticSubnet == this.OriginalNetworkConfiguration.StaticSubnet && this.EditableConfiguration.StaticGateway == this.OriginalNetworkConfiguration.StaticGateway)
			{
				return;
			}

			// clear error
			this.ClearStaticNetworkSettingsError();

			// dhcp on
			if (this.EditableConfiguration.Dhcp)
			{
				// Turning DHCP on sends only the Id. The static fields are not sent.
				MainController.Instance.SetDhcpOn(this.EditableConfiguration.Id);
			}

			// dhcp off
			else
			{
				MainController.Instance.SetDhcpOff(
					this.EditableConfiguration.Id,
					this.EditableConfiguration.StaticIp,
					this.EditableConfiguration.StaticSubnet,
					this.EditableConfiguration.StaticGateway);
			}
		}

		/// <summary>
		/// Called when a key was pressed in the text.
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The pressed keys</param>
		private void OnNameTextBoxKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Return commits the name the same way as losing focus. OnNameChanged does not use
				// its arguments, so null is passed.
				this.OnNameChanged(this, null);
			}
		}

		/// <summary>
		/// Called when sending the configuration to the panel failed.
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The Event Arguments</param>
		private void OnSendingConfigurationToPlayerFailed(object sender, SetConfigurationFailedEventArgs e)
		{
			var networkError = e as SetNetworkFailedEventArgs;
			var nameError = e as SetNameFailedEventArgs;
			var modeError = e as SetModeFailedEventArgs;

			// set the error for the network settings
			if (networkError != null)
			{
				// Network, name and mode failures attach field errors to the copy and leave the
				// user's values in place.
				this.SetStaticNetworkSettingsError(networkError);
				return;
			}
			else if (nameError != null)
			{
				this.SetNameError(nameError);
				return;
			}
			else if (modeError != null)
			{
				this.SetModeError(modeError);
				return;
			}

			// Any other failure replaces the copy with the configuration carried by the event and
			// shows the general error text.
			this.EditableConfiguration = AutoMapper.Mapper.Map<NetworkConfigurationViewModel>(e.NetworkConfiguration);

			this.SetSomethingWentWrongError();
		}

		/// <summary>
		/// Called when a configuration is successfully sent to the panel.
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The Event Arguments</param>
		private void OnSendingConfigurationToPlayer(object sender, SetConfigurationEventArgs e)
		{
			// Any successful send clears the general error.
			this.ClearSomethingWentWrongError();
		}

		/// <summary>
		/// Sets the error message, that something went wrong.
		/// </summary>
		private void SetSomethingWentWrongError()
		{
			this.SomethingWentWrong = true;
		}

		/// <summary>
		/// Clears the error message, that something went wrong.
		/// </summary>
		private void ClearSomethingWentWrongError()
		{
			this.SomethingWentWrong = false;
		}

		/// <summary>
		/// Sets the error for the network setting configurations.
		/// </summary>
		/// <param name="error">The encountered error.</param>
		private void SetStaticNetworkSettingsError(SetNetworkFailedEventArgs error)
		{
			if (!string.IsNullOrEmpty(error.Address))
			{
				// An empty message adds no error for that field.
				this.EditableConfiguration.AddError("StaticIp", error.Address, false);
			}

			if (!string.IsNullOrEmpty(error.Gateway))
			{
				this.EditableConfiguration.AddError("StaticGateway", error.Gateway, false);
			}

			if (!string.IsNullOrEmpty(error.Netmask))
			{
				this.EditableConfiguration.AddError("StaticSubnet", error.Netmask, false);
			}
		}

		/// <summary>
		/// Clear the network setting configurations error.
		/// </summary>
		private void ClearStaticNetworkSettingsError()
		{
			this.EditableConfiguration.RemoveError("StaticIp");
			this.EditableConfiguration.RemoveError("StaticGateway");
			this.EditableConfiguration.RemoveError("StaticSubnet");
		}

		/// <summary>
		/// Sets the error for the name configuration.
		/// </summary>
		/// <param name="error">The encountered error</param>
		private void SetNameError(SetNameFailedEventArgs error)
		{
			if (!string.IsNullOrEmpty(error.Name))
			{
				this.EditableConfiguration.AddError("Name", error.Name, false);
			}
		}

		/// <summary>
		/// Clear the name configurations error.
		/// </summary>
		private void ClearNameError()
		{
			this.EditableConfiguration.RemoveError("Name");
		}

		/// <summary>
		/// Sets the error for the mode configuration.
		/// </summary>
		/// <param name="error">The encountered error</param>
		private void SetModeError(SetModeFailedEventArgs error)
		{
			if (!string.IsNullOrEmpty(error.Mode))
			{
				this.EditableConfiguration.AddError("Mode", error.Mode, false);
			}
		}

		/// <summary>
		/// Clear the mode configurations error.
		/// </summary>
		private void ClearModeError()
		{
			this.EditableConfiguration.RemoveError("Mode");
		}

		/// <summary>
		/// Called when the user changes the Dhcp combo box.
		/// If the new value equals Dhcp = on, the static values must be reset for valid network settings.
		/// Because of twoway binding, everything must be stored first.
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">The selection changed arguments</param>
		private void OnDhcpChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only switching to DHCP restores the static fields from the original. Switching to
			// static keeps whatever the copy holds.
			if (this.EditableConfiguration == null || !this.EditableConfiguration.Dhcp)
			{
				return;
			}

			// clear error
			this.ClearStaticNetworkSettingsError();

			this.EditableConfiguration.StaticIp = this.OriginalNetworkConfiguration.StaticIp;
			this.EditableConfiguration.StaticSubnet = this.OriginalNetworkConfiguration.StaticSubnet;
			this.EditableConfiguration.StaticGateway = this.OriginalNetworkConfiguration.StaticGateway;
		}
	}
}
