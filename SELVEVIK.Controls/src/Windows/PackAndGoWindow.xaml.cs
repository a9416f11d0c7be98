using System;
using System.ComponentModel;
using System.Windows;
using SELVEVIK.Controllers;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// Interaction logic for PackAndGoWindow.xaml
    /// </summary>
    public partial class PackAndGoWindow
    {
        #region Constructors

        /// <summary>
        /// Shows the pack and go control and closes itself when the main controller reports that
        /// packing finished.
        /// </summary>
        public PackAndGoWindow()
        {
            InitializeComponent();
            // Subscribes to a long-lived singleton; without the matching removal in OnClosing the
            // singleton would keep this window alive.
            MainController.Instance.FinishedPacking += OnFinishedPacking;
        }

        #endregion
        #region UI Events

        /// <summary>
        /// Called when [finished packing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnFinishedPacking(object sender, EventArgs e)
        {
            // Owned by the main window because this window closes right after the message.
            MessageBox.Show(Application.Current.MainWindow,"The Pack & Go finished successfully", "Pack & Go", MessageBoxButton.OK, MessageBoxImage.Information);
            Close();
        }

        #endregion
        #region Overrides of Window

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Lets the hosted control drop its own subscriptions, since closing the window alone
            // would not detach them.
            packAndGoControl.Unsubscribe();
            MainController.Instance.FinishedPacking -= OnFinishedPacking;
        }

        #endregion
    }
}
