/*
 * Code-behind that reacts to the upload lifecycle raised by the MainController singleton. The
 * window is locked when an upload starts and unlocked after it succeeds, fails or is cancelled,
 * with each outcome shown in a message box. Handlers are attached in the constructor and detached
 * when the application closes. Lock, unlock and navigation are sent as routed commands that start
 * at this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Network;
using SELVEVIK.Models;
using Telerik.Windows.Controls;

namespace SELVEVIK.Controls.UserControls.Upload
{
    /// <summary>
    /// Interaction logic for UploaderControlView.xaml
    /// </summary>
    public partial class UploaderControlView
    {
        public UploaderControlView()
        {
            InitializeComponent();
            DataContext = new UploaderControlViewModel();

            // The singleton holds these delegates and so keeps this control referenced, which is
            // why OnClosingApplication removes them again.
            MainController.Instance.ClosingApplication += OnClosingApplication;
            MainController.Instance.UploadingContent += OnUploadingContent;
            MainController.Instance.UploadedContent += OnUploadedContent;
            MainController.Instance.CancelledUploadingContent += OnCancelledUpload;
            MainController.Instance.FailedUploadingContent += OnFailedUploadingContent;
        }

        private void OnClosingApplication(object sender, EventArgs e)
        {
            // ClosingApplication itself stays subscribed; only the four upload events are
            // detached.
            MainController.Instance.UploadingContent -= OnUploadingContent;
            MainController.Instance.UploadedContent -= OnUploadedContent;
            MainController.Instance.CancelledUploadingContent -= OnCancelledUpload;
            MainController.Instance.FailedUploadingContent -= OnFailedUploadingContent;
        }

        private void OnFailedUploadingContent(object sender, FailedUploadingContentEventArgs e)
        {
            MessageBox.Show(Application.Current.MainWindow, $"Upload failed:{Environment.NewLine}{e.Exception.Message}", "Uploading", MessageBoxButton.OK,
                MessageBoxImage.Error);
            UserControlCommands.UnlockWindow.Execute(null, this);
        }

        private void OnUploadedContent(object sender, EventArgs e)
        {
            // Answering Yes opens the master pages before the window is unlocked; the unlock runs
            // for either answer.
            if (MessageBox.Show(Application.Current.MainWindow,
                    $"Upload finished successfully.{Environment.NewLine}{Environment.NewLine}Would you like to go to the master panel?", "Uploading",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                UserControlCommands.OpenMasterPages.Execute(null, this);
            }
            UserControlCommands.UnlockWindow.Execute(null, this);
        }


        private void OnOpenMasterPagesExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Delegates entirely to MainController and uses no data from the command.
            MainController.Instance.OpenControlPagesAssignedPanels();
        }

        private void OnUploadingContent(object sender, UploadingContentEventArgs e)
        {
            // The window stays locked until the success, failure or cancel handler executes
            // UnlockWindow.
            UserControlCommands.LockWindow.Execute(null, this);
        }

        private void OnCancelledUpload(object sender, EventArgs eventArgs)
        {
            MessageBox.Show(Application.Current.MainWindow, "Upload was cancelled", "Uploading", MessageBoxButton.OK,
                MessageBoxImage.Exclamation);
            UserControlCommands.UnlockWindow.Execute(null, this);
        }
    }
}
