using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using SELVEVIK.Controls.UserControls.Firmware;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateWindow.xaml
    /// </summary>
    public partial class FirmwareUpdateWindow
    {
        #region Fields

        /// <summary>
        /// Created and owned by this window, which disposes it when it closes.
        /// </summary>
        private readonly FirmwareControlViewModel dataContext;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareUpdateWindow" /> class.
        /// </summary>
        public FirmwareUpdateWindow()
        {
            InitializeComponent();

            // The view is built in code with this instance so the window and the view share one
            // view model and the window can listen to its events.
            dataContext = new FirmwareControlViewModel();
            content.Children.Add(new FirmwareControlView(dataContext));

            dataContext.Closing += OnViewModelClosing;
            dataContext.NoUpdates += OnNoUpdatesAvailable;
            dataContext.FinishedUpdating += OnFinishedUpdating;
        }

        /// <summary>
        /// Shows a message dialog.
        /// </summary>
        private void ShowMessage(string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            MessageBox.Show(this, message, Title, buttons, image);
        }

        /// <summary>
        /// Called when [finished updating].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FirmwareUpdateFinished"/> instance containing the event data.</param>
        private void OnFinishedUpdating(object sender, FirmwareUpdateFinished e)
        {
            // Summary text; when both counts are zero the message box shows an empty text.
            var builder = new StringBuilder();
            var image = MessageBoxImage.Asterisk;

            if (e.SuccessfulUpdates > 0)
            {
                builder.AppendLine(string.Format("Successfully updated {0} panel(s)!", e.SuccessfulUpdates));
                image = MessageBoxImage.Asterisk;
            }

            // Checked after the success count so any failure switches the icon to Error even when
            // some panels did update.
            if (e.FailedUpdates > 0)
            {
                builder.AppendLine(string.Format("Failed updating {0} panel(s)!", e.FailedUpdates));
                image = MessageBoxImage.Error;
            }


            ShowMessage(builder.ToString(), MessageBoxButton.OK, image);

            // The window stays open when the update is not reported as successful, so the user can
            // retry or read the view.
            if (e.Success)
            {
                Close();
            }
        }

        /// <summary>
        /// Called when [view model closing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnViewModelClosing(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Called when [no updates available].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnNoUpdatesAvailable(object sender, EventArgs e)
        {
            // Informs the user and closes; the window's OnClosing still checks CanClose and may
            // cancel this close.
            ShowMessage(string.Format("Every reachable panel is up to date!{0}No update needed!", Environment.NewLine), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Close();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Refuses to close while the view model says it cannot, for example during a running
            // update; handlers stay attached.
            if (!dataContext.CanClose)
            {
                e.Cancel = true;
                return;
            }

            dataContext.Closing -= OnViewModelClosing;
            dataContext.NoUpdates -= OnNoUpdatesAvailable;
            dataContext.FinishedUpdating -= OnFinishedUpdating;
            // Handlers are detached before Dispose so the view model cannot call back into a
            // closing window.
            dataContext.Dispose();

            base.OnClosing(e);
        }

        #endregion
    }
}
