using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controls.Windows;
using SELVEVIK.Models;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SELVEVIK.Controls.UserControls.Network
{
	/// <summary>
	/// Interaction logic for NetworkPanelContainer.xaml
	/// </summary>
	public partial class NetworkPanelContainer : UserControl
	{
		/// <summary>
		/// The four flags choose which child of the grid is visible. At most one is true at a time.
		/// </summary>
		public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
			nameof(IsEditable), typeof(bool), typeof(NetworkPanelContainer), new PropertyMetadata(false));

		public bool IsEditable
		{
			get
			{
				return (bool)this.GetValue(IsEditableProperty);
			}

			set
			{
				this.SetValue(IsEditableProperty, value);
			}
		}

		public static readonly DependencyProperty IsUnauthorizedProperty = DependencyProperty.Register(
			nameof(IsUnauthorized), typeof(bool), typeof(NetworkPanelContainer), new PropertyMetadata(false));

		public bool IsUnauthorized
		{
			get
			{
				return (bool)this.GetValue(IsUnauthorizedProperty);
			}

			set
			{
				this.SetValue(IsUnauthorizedProperty, value);
			}
		}

		public static readonly DependencyProperty IsDisconnectedProperty = DependencyProperty.Register(
			nameof(IsDisconnected), typeof(bool), typeof(NetworkPanelContainer), new PropertyMetadata(false));

		public bool IsDisconnected
		{
			get
			{
				return (bool)this.GetValue(IsDisconnectedProperty);
			}

			set
			{
				this.SetValue(IsDisconnectedProperty, value);
			}
		}

		public static readonly DependencyProperty IsUnsupportedProperty = DependencyProperty.Register(
			nameof(IsUnsupported), typeof(bool), typeof(NetworkPanelContainer), new PropertyMetadata(false));

		public bool IsUnsupported
		{
			get
			{
				return (bool)this.GetValue(IsUnsupportedProperty);
			}

			set
			{
				this.SetValue(IsUnsupportedProperty, value);
			}
		}

		public NetworkConfigurationViewModel Configuration { get; set; }

		public NetworkPanelContainer()
		{
			this.InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// Necessary for binding later
			this.Configuration = null;

			// Register context changed events
			this.DataContextChanged += this.OnDataContextSet;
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
			SharedDataContext newWrapper = (SharedDataContext)e.NewValue;
			SharedDataContext oldWrapper = (SharedDataContext)e.OldValue;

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
			if (this.Configuration != null)
			{
				this.Configuration.PropertyChanged -= this.OnConfigurationChanged;
			}

			// set new configuration
			this.Configuration = newConfig;

			// add new handler
			if (this.Configuration != null)
			{
				this.Configuration.PropertyChanged += this.OnConfigurationChanged;
			}

			// The flags are evaluated at once, so they match the new configuration before it
			// raises PropertyChanged.
			this.OnConfigurationChanged(this, null);
		}

		/// <summary>
		/// Asks for the panel's user name and password and logs in to the panel with them.
		/// </summary>
		private void OnLoginClick(object sender, RoutedEventArgs e)
		{
			var dialog = new UsernamePasswordDialog { Owner = Application.Current.MainWindow };
			if (dialog.ShowDialog() == true)
			{
				MainController.Instance.Authenticate(this.Configuration.Configuration, dialog.UsernamePasswordDialogResult.Username, dialog.UsernamePasswordDialogResult.Password);
			}
		}

		/// <summary>
		/// Called when the configurations properties have changed.
		/// </summary>
		/// <param name="sender">The sender, the configuration class</param>
		/// <param name="e">Nothing special</param>
		private void OnConfigurationChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this.Configuration == null)
			{
				// With no configuration every child is hidden, including the editor.
				this.IsUnsupported = false;
				this.IsDisconnected = false;
				this.IsUnauthorized = false;
				this.IsEditable = false;
				return;
			}

			// Version compares component by component, and a missing component counts as lower.
			// For example, 2.9.9 and even "3.0" (build undefined) fall below 3.0.0 and count as
			// unsupported.
			bool isSupported = this.Configuration.Revision >= new Version(3, 0, 0);

			// panel is supported but offline
			bool isDisconnected = isSupported && !this.Configuration.IsOnline;

			// panel is online but with a changed password
			bool isUnauthorized = isSupported && !isDisconnected && !this.Configuration.IsAuthenticated;

			this.IsUnsupported = !isSupported;
			this.IsUnauthorized = isUnauthorized;
			this.IsDisconnected = isDisconnected;
			// For example, supported, online and authenticated gives IsEditable only. Supported
			// but offline gives IsDisconnected only. Online without authentication gives
			// IsUnauthorized only.
			this.IsEditable = isSupported && !isUnauthorized && !isDisconnected;
		}
	}
}
