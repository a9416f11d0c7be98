using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SELVEVIK.Controls.UserControls.Network
{
	/// <summary>
	/// Interaction logic for AddNetworkConfigurationControlView.xaml
	/// </summary>
	public partial class AddNetworkConfigurationControlView : UserControl
	{
		public AddNetworkConfigurationControlView(object context)
		{
			this.InitializeComponent();

			// check if in designer mode to prevent errors
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// Keyboard focus is set on Loaded because the text box cannot take focus before the
			// control is in the visual tree. In the designer the handler and the data context are
			// never set.
			this.Loaded += this.OnLoadedControl;

			this.DataContext = context;
		}

		/// <summary>
		/// Gets called when the control is loaded. Set focus to the name text box.
		/// </summary>
		/// <param name="sender">The sender of this event.</param>
		/// <param name="e">The event arguments.</param>
		private void OnLoadedControl(object sender, RoutedEventArgs e)
		{
			this.txtName.Focus();
		}
	}
}
