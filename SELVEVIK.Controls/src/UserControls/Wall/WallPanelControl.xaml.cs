/*
 * Shows one wall panel of the surface layout and keeps its display in step with events from
 * MainController.Instance. The constructor subscribes to those events. Panel updates replace
 * WallPanel with a clone, and network configuration events keep a local list of cloned
 * configurations. The assigned configuration is looked up in that list by the panel's
 * NetworkConfigurationId. The WallPanel and AssignedNetworkConfiguration setters both rebuild the
 * tooltip text. Button clicks are forwarded to MainController, and remove and identify do nothing
 * between a redo or undo begin event and its end event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Controllers.Wall;
using SELVEVIK.Controls.Windows;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.Wall
{
	/// <summary>
	/// Interaction logic for WallPanelControl.xaml
	/// </summary>
	public partial class WallPanelControl
	{
		// Static Fields
		public static readonly DependencyProperty WallPanelProperty =
			DependencyProperty.Register(
				"WallPanel", 
				typeof(Models.WallPanel),
				typeof(WallPanelControl),
				new UIPropertyMetadata(new Models.WallPanel()));

		public static readonly DependencyProperty TooltipProperty =
			DependencyProperty.Register(
				"Tooltip", 
				typeof(string),
				typeof(WallPanelControl),
				new UIPropertyMetadata("Wall panel."));

		public static readonly DependencyProperty PanelBackgroundProperty =
			DependencyProperty.Register(
				"PanelBackground",
				typeof(Brush),
				typeof(WallPanelControl),
				new UIPropertyMetadata(Brushes.White));

		public static readonly DependencyProperty AssignedNetworkConfigurationProperty =
			DependencyProperty.Register(
				"AssignedNetworkConfiguration",
				typeof(NetworkConfiguration),
				typeof(WallPanelControl),
				new UIPropertyMetadata(null));


		//Instance fields
		private bool isRedoUndoActive = false;

		// Properties
		public Brush PanelBackground
		{
			get
			{
				return (Brush)this.GetValue(PanelBackgroundProperty);
			}

			set
			{
				this.SetValue(PanelBackgroundProperty, value);
			}
		}

		public Models.WallPanel WallPanel
		{
			get
			{
				return (Models.WallPanel)this.GetValue(WallPanelProperty);
			}

			set
			{
				this.SetValue(WallPanelProperty, value);
				// Only assignments through this CLR setter enable the identify button and rebuild
				// the tooltip; WPF bindings and styles call SetValue directly and bypass this
				// code.
				this.identifyButton.IsEnabled = value.IsNetworkConfigurationAssigned;
				this.UpdateToolTip();
			}
		}

		public NetworkConfiguration AssignedNetworkConfiguration
		{
			get
			{
				return (NetworkConfiguration)this.GetValue(AssignedNetworkConfigurationProperty);
			}

			set
			{
				this.SetValue(AssignedNetworkConfigurationProperty, value);
				// A missing configuration shows the name in red and semi-bold, an assigned one in
				// black and normal weight.
				this.networkConfigurationNameTextBlock.Foreground = 
					(this.AssignedNetworkConfiguration == null) ? 
						new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0)) : 
						new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
				this.networkConfigurationNameTextBlock.FontWeight = 
					(this.AssignedNetworkConfiguration == null) ? 
						FontWeights.SemiBold : 
						FontWeights.Normal;
				this.UpdateToolTip();
			}
		}

		public string Tooltip
		{
			get
			{
				return (string)this.GetValue(TooltipProperty);
			}

			set
			{
				this.SetValue(TooltipProperty, value);
			}
		}

		/// <summary>
		/// Holds clones of the configurations reported by MainController's added, removed and
		/// updated events; UpdateAssignedNetworkConfiguration searches this list and the assignment
		/// window offers it.
		/// </summary>
		public List<NetworkConfiguration> AvailableNetworkConfigurations
		{
			get;
			set;
		}

		public WallPanelControl()
		{
			this.InitializeComponent();

			// In the designer the constructor stops here, so no MainController events are
			// subscribed and AvailableNetworkConfigurations stays null.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			this.AvailableNetworkConfigurations = new List<NetworkConfiguration>();
			// Runs the setter so the configuration name starts out in the red, semi-bold
			// unassigned style and the tooltip is built once.
			this.AssignedNetworkConfiguration = null;
			MainController.Instance.SendingControlCommandToPlayer += this.OnSendingControlCommandToPlayer;
			MainController.Instance.SentControlCommandToPlayer += this.OnSentControlCommandToPlayer;
			MainController.Instance.NetworkConfigurationAdded += this.OnNetworkConfigurationAdded;
			MainController.Instance.NetworkConfigurationRemoved += this.OnNetworkConfigurationRemoved;
			MainController.Instance.NetworkConfigurationUpdated += this.OnNetworkConfigurationUpdated;
			MainController.Instance.WallPanelUpdated += this.OnWallPanelUpdated;
			MainController.Instance.RedoSurfaceConfiguratorBegin += this.OnRedoUndoActivated;
			MainController.Instance.UndoSurfaceConfiguratorBegin += this.OnRedoUndoActivated;
			MainController.Instance.RedoSurfaceConfiguratorEnd += this.OnRedoUndoDeactivated;
			MainController.Instance.UndoSurfaceConfiguratorEnd += this.OnRedoUndoDeactivated;
		}

		/// <summary>
		/// Together with OnRedoUndoActivated this keeps isRedoUndoActive set from a redo or undo
		/// begin event until the matching end event.
		/// </summary>
		private void OnRedoUndoDeactivated(object sender, System.EventArgs e)
		{
			this.isRedoUndoActive = false;
		}

		private void OnRedoUndoActivated(object sender, System.EventArgs e)
		{
			this.isRedoUndoActive = true;
		}

		public void Select()
		{
			// FindResource throws if WindowBackgroundBrush cannot be found in the resource lookup.
			this.PanelBackground = this.FindResource("WindowBackgroundBrush") as Brush;
		}

		public void Unselect()
		{
			this.PanelBackground = Brushes.White;
		}

		private void OnWallPanelUpdated(object sender, WallPanelUpdatedEventArgs e)
		{
			// Every control receives every panel update, so only events for this panel's Id are
			// applied.
			if (e.WallPanel.Id != this.WallPanel.Id)
			{
				return;
			}

			// Stores the result of Clone rather than the event's own instance, then re-resolves
			// the assigned configuration from the local list.
			this.WallPanel = (Models.WallPanel)e.WallPanel.Clone();

			if (this.WallPanel.IsNetworkConfigurationAssigned)
			{
				this.UpdateAssignedNetworkConfiguration(this.WallPanel.NetworkConfigurationId);
			}
			else
			{
				// -1 is passed in place of an id; Find then yields null and clears the assignment,
				// unless some available configuration has Id -1.
				this.UpdateAssignedNetworkConfiguration(-1);
			}
		}

		private void OnNetworkConfigurationAdded(object sender, NetworkConfigurationAddedEventArgs e)
		{
			// An Id already present is added again, and the removed and updated handlers then act
			// only on the first match.
			this.AvailableNetworkConfigurations.Add((NetworkConfiguration)e.NetworkConfiguration.Clone());
		}

		private void OnNetworkConfigurationRemoved(object sender, NetworkConfigurationRemovedEventArgs e)
		{
			NetworkConfiguration networkConfiguration =
				this.AvailableNetworkConfigurations.Find(n => n.Id == e.NetworkConfiguration.Id);
			if (networkConfiguration == null)
			{
				return;
			}

			this.AvailableNetworkConfigurations.Remove(networkConfiguration);
		}

		private void OnNetworkConfigurationUpdated(object sender, NetworkConfigurationUpdatedEventArgs e)
		{
			int index = this.AvailableNetworkConfigurations.FindIndex(n => n.Id == e.NetworkConfiguration.Id);
			if (index == -1)
			{
				return;
			}

			// Replaces the entry in place and re-resolves the assignment, so a changed mode or
			// factory data flag reaches the colours and tooltip.
			this.AvailableNetworkConfigurations[index] = (NetworkConfiguration)e.NetworkConfiguration.Clone();
			if (this.WallPanel.IsNetworkConfigurationAssigned)
			{
				this.UpdateAssignedNetworkConfiguration(this.WallPanel.NetworkConfigurationId);
			}
		}

		public void UpdateAssignedNetworkConfiguration(int id)
		{
			NetworkConfiguration networkConfiguration =
				this.AvailableNetworkConfigurations.Find(n => n.Id == id);

			// Setting null first makes the next SetValue a real change even when Find returns the
			// instance already held, so change notifications fire; an unknown id leaves the
			// property null.
			this.AssignedNetworkConfiguration = null;
			this.AssignedNetworkConfiguration = networkConfiguration;
		}

		private void OnSentControlCommandToPlayer(object sender, ControlCommandEventArgs e)
		{
			// The sending and sent handlers disable the identify button while a command goes to
			// this panel's configuration and enable it again afterwards; commands for other
			// configurations are ignored.
			if (this.WallPanel.NetworkConfigurationId != e.NetworkConfiguration.Id)
			{
				return;
			}

			this.identifyButton.IsEnabled = true;
		}

		private void OnSendingControlCommandToPlayer(object sender, ControlCommandEventArgs e)
		{
			if (this.WallPanel.NetworkConfigurationId != e.NetworkConfiguration.Id)
			{
				return;
			}

			this.identifyButton.IsEnabled = false;
		}

		private void OnRemoveClick(object sender, System.Windows.RoutedEventArgs e)
		{
			// Does nothing while a redo or undo is running.
			if (this.isRedoUndoActive)
			{
				return;
			}

			MainController.Instance.RemoveWallPanel(this.WallPanel);
		}

		private void OnIdentifyClick(object sender, RoutedEventArgs e)
		{
			if (this.isRedoUndoActive)
			{
				return;
			}

			MainController.Instance.IdentifyPlayer(this.WallPanel.NetworkConfigurationId);
		}

		private void UpdateToolTip()
		{
			// Example: X=10, Y=20, Height=50, Width=80 and no assigned configuration give four
			// lines such as "X = 10 cm", then the PlayerName line with no trailing newline.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format("X = {0} cm", this.WallPanel.X));
			stringBuilder.AppendLine(string.Format("Y = {0} cm", this.WallPanel.Y));
			stringBuilder.AppendLine(string.Format("Height = {0} cm", this.WallPanel.Height));
			stringBuilder.AppendLine(string.Format("Width = {0} cm", this.WallPanel.Width));
			if (this.AssignedNetworkConfiguration != null)
			{
				stringBuilder.AppendLine(string.Format("Panel operation = {0}", this.AssignedNetworkConfiguration.Mode));
			}

			stringBuilder.Append(string.Format("Ouputdirectory = {0}", this.WallPanel.PlayerName));
			// When factory data is missing, the two line breaks end the PlayerName line and leave
			// one blank line before the warning text.
			if (this.AssignedNetworkConfiguration != null && !this.AssignedNetworkConfiguration.HasFactoryData)
			{
				stringBuilder.AppendLine();
				stringBuilder.AppendLine();
				stringBuilder.AppendLine("Missing the factory initialization information!");
				stringBuilder.AppendLine("No auto size correction for this panel.");
				stringBuilder.Append("Please contact SELVEVIK service.");
			}

			this.Tooltip = stringBuilder.ToString();
		}

		private void OnAssignClick(object sender, RoutedEventArgs e)
		{
			// The window gets a new collection holding the same configuration objects, and the
			// panel instance itself rather than a clone.
			NetworkAssignmentWindow networkAssignmentWindow = new NetworkAssignmentWindow()
			{
				SelectableNetworkConfigurations = 
					new ObservableCollection<NetworkConfiguration>(this.AvailableNetworkConfigurations),
				WallPanel = this.WallPanel,
				Owner = Application.Current.MainWindow
			};
			// Blocks until the window closes, with the main window as owner.
			networkAssignmentWindow.ShowDialog();
		}

		private void OnAutoSizeClick(object sender, RoutedEventArgs e)
		{
			MainController.Instance.AutoCorrectWallPanel(this.WallPanel);
		}
	}
}
