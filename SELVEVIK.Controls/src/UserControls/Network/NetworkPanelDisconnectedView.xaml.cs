/*
 * Shows a disconnected panel and exposes a CheckStatus command that delegates a status check of
 * the panels to the main controller.
 */
using SELVEVIK.Controllers;
using System.Windows;
using System.Windows.Controls;

namespace SELVEVIK.Controls.UserControls.Network
{
	/// <summary>
	/// Interaction logic for NetworkPanelDisconnectedView.xaml
	/// </summary>
	public partial class NetworkPanelDisconnectedView : UserControl
	{
		/// <summary>
		/// Command that binds the user interaction with the controller.
		/// </summary>
		public DelegateCommand CheckStatus
		{
			get
			{
				return (DelegateCommand)this.GetValue(CheckStatusProperty);
			}

			set
			{
				this.SetValue(CheckStatusProperty, value);
			}
		}

		public static readonly DependencyProperty CheckStatusProperty = DependencyProperty.Register(
			nameof(CheckStatus), typeof(DelegateCommand), typeof(NetworkPanelDisconnectedView));

		public NetworkPanelDisconnectedView()
		{
			this.InitializeComponent();

			// Each view instance creates its own command here, because the dependency property is
			// registered without a default value and would otherwise stay null.
			CheckStatus = new DelegateCommand(OnCheckStatusExecuted, false);
		}

		private void OnCheckStatusExecuted(object obj)
		{
			// The command parameter is ignored.
			MainController.Instance.CheckStatusOfPanels();
		}
	}
}
