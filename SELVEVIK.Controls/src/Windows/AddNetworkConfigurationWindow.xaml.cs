using System.Windows;
using SELVEVIK.Controls.UserControls.Network;

namespace SELVEVIK.Controls.Windows
{
	/// <summary>
	/// Interaction logic for AddNetworkConfigurationWindow.xaml
	/// </summary>
	public partial class AddNetworkConfigurationWindow
	{
		// Instance Fields
		/// <summary>
		/// The data context.
		/// </summary>
		private readonly AddNetworkConfigurationControlViewModel dataContext;

		// Constructor
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AddNetworkConfigurationWindow" />
		/// class.
		/// </summary>
		public AddNetworkConfigurationWindow()
		{
			// The view model is created after InitializeComponent because the content grid must
			// exist before the view is added to it.
			this.InitializeComponent();
			this.dataContext = new AddNetworkConfigurationControlViewModel();
			this.content.Children.Add(new AddNetworkConfigurationControlView(this.dataContext));
			// The window closes itself when the view model raises Closing; the view model is
			// disposed before the window closes, so it is not used afterwards.
			this.dataContext.Closing += this.OnViewModelClosing;
		}

		// Event Handling
		/// <summary>
		/// Called when [view model closing].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" />
		/// instance containing the event data.</param>
		private void OnViewModelClosing(object sender, System.EventArgs e)
		{
			// Disposal happens here rather than in a window Closed handler, so closing the window
			// by other means skips it.
			this.dataContext.Dispose();
			this.Close();
		}
	}
}
