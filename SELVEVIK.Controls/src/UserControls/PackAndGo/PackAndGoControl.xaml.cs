/*
 * Lets the user pick a folder and a name for a Pack & Go zip, starts the packing through
 * MainController and follows its progress. The control subscribes to the controller's packing
 * events when it is built and stops listening only when Unsubscribe is called. The isPacking flag
 * is set both by the Pack click and by those events, and it decides whether Cancel stops the
 * packing or closes the window. Progress and failures come back through the events, not from the
 * PackAndGo call.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.PackAndGo;

namespace SELVEVIK.Controls.UserControls.PackAndGo
{
    /// <summary>
    /// Collects the folder, the name and the options of a Pack &amp; Go, starts it and shows its
    /// progress. The hosting window closes when the packing has finished.
    /// </summary>
    public partial class PackAndGoControl : UserControl
    {
        /// <summary>
        /// True from a Pack click or a StartingPacking event until a failure or cancellation; the
        /// Cancel button reads it.
        /// </summary>
        private bool isPacking;

        public PackAndGoControl()
        {
            InitializeComponent();
            // The designer has no running controller, so nothing below may run there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // The default folder is the parent of the project folder, e.g. C:\Projects\Show gives
            // C:\Projects.
            txtPath.Text = Path.GetDirectoryName(MainController.Instance.ProjectDirectory);
            txtName.Text = MainController.Instance.ProjectName;

            MainController.Instance.StartingPacking += OnStartingPacking;
            MainController.Instance.ProgressPacking += OnProgressPacking;
            MainController.Instance.FailedPacking += OnFailedPacking;
            MainController.Instance.CancelledPacking += OnCancelledPacking;
        }

        /// <summary>
        /// The controller's events hold a reference to this control until the handlers are removed
        /// here.
        /// </summary>
        public void Unsubscribe()
        {
            MainController.Instance.StartingPacking -= OnStartingPacking;
            MainController.Instance.ProgressPacking -= OnProgressPacking;
            MainController.Instance.FailedPacking -= OnFailedPacking;
            MainController.Instance.CancelledPacking -= OnCancelledPacking;
        }

        private void SetPacking(bool packing)
        {
            isPacking = packing;
            btnPack.IsEnabled = !packing;
        }

        private void OnStartingPacking(object sender, EventArgs e)
        {
            SetPacking(true);
        }

        private void OnProgressPacking(object sender, ProgressPackingEventArgs e)
        {
            progressPacking.Value = e.Progress;
        }

        private void OnFailedPacking(object sender, FailedPackingEventArgs e)
        {
            SetPacking(false);
            MessageBox.Show(Application.Current.MainWindow, e.Exception.Message, "Pack & Go failed", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void OnCancelledPacking(object sender, EventArgs e)
        {
            SetPacking(false);
            progressPacking.Value = 0;
        }

        private void OnBtnBrowseClick(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog { Filter = "Zip files (*.zip)|*.zip", FileName = txtName.Text };
            if (saveFileDialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                // The chosen file is split into folder and name, e.g. D:\Out\Show.zip gives D:\Out
                // and Show.
                txtPath.Text = Path.GetDirectoryName(saveFileDialog.FileName);
                txtName.Text = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
            }
        }

        private void OnBtnPackClick(object sender, RoutedEventArgs e)
        {
            // A blank folder or name does nothing.
            if (string.IsNullOrWhiteSpace(txtPath.Text) || string.IsNullOrWhiteSpace(txtName.Text))
            {
                return;
            }

            // Pack is disabled before the call, so a second click cannot start another packing
            // before StartingPacking arrives; an unset check box counts as off.
            SetPacking(true);
            MainController.Instance.PackAndGo(txtPath.Text, txtName.Text, checkRemoveUnused.IsChecked == true, checkCompress.IsChecked == true);
        }

        /// <summary>
        /// Cancels a running packing; otherwise closes the window.
        /// </summary>
        private void OnBtnCancelClick(object sender, RoutedEventArgs e)
        {
            if (isPacking)
            {
                // The window stays open; when the controller raises CancelledPacking, the handler
                // above re-enables Pack and clears the progress.
                MainController.Instance.CancelPacking();
                return;
            }

            Window.GetWindow(this).Close();
        }
    }
}
