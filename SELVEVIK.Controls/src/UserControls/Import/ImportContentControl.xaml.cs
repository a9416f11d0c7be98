using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SELVEVIK.Controllers;
using SELVEVIK.Models;
using SELVEVIK.Common;


namespace SELVEVIK.Controls.UserControls.Import
{
    /// <summary>
    /// Interaction logic for ImportContentControl.xaml
    /// </summary>
    public partial class ImportContentControl
    {
        #region Events and Delegates.
        /// <summary>
        /// Eventhandler for FinishedImporting event.
        /// </summary>
        public event EventHandler<EventArgs> FinishedImporting;
        #endregion

        #region Fields and Properties.

        /// <summary>
        /// Dependency property for ImportFiles.
        /// </summary>
        public static readonly DependencyProperty ImportFilesProperty =
            DependencyProperty.Register("ImportFiles", typeof (ObservableCollection<ImportedContent>), typeof (ImportContentControl), new UIPropertyMetadata(null)); 

        /// <summary>
        /// Background worker used to retrieve data from content. This information will be displayed inside the control. 
        /// </summary>
        private BackgroundWorker contentDataRetriever; 

        /// <summary>
        /// Get set <c>ObservableCollection of ImportedContent</c> dependency property that represents imported content from control.
        /// </summary>        
        public ObservableCollection<ImportedContent> ImportFiles
        {
            get { return (ObservableCollection<ImportedContent>)GetValue(ImportFilesProperty); }
            set { SetValue(ImportFilesProperty, value); }
        } 
        #endregion

        #region Constructors.
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportContentControl"/> class.
        /// </summary>
        public ImportContentControl()
        {
            this.InitializeComponent();
            // Each instance gets its own collection; a default value in the property metadata
            // would be shared by every control.
            ImportFiles = new ObservableCollection<ImportedContent>();
        }
        #endregion

        #region Public Methods.

        /// <summary>
        /// Loads files into control.
        /// </summary>
        /// <param name="files">Array of files to load in.</param>
        public void LoadFiles(string[] files)
        {
            // Files are added on the UI thread before the worker starts, so the list binding sees
            // them at once while details are still loading.
            foreach (var file in files)
            {
                ImportFiles.Add(new ImportedContent(file));                
            }

            // A new worker is made on every call; calling again before the previous one completes
            // leaves both running and both enabling the Import button when they finish.
            contentDataRetriever = new BackgroundWorker();
            contentDataRetriever.DoWork += RetrieveDataFromContent;
            contentDataRetriever.RunWorkerCompleted += OnRetrieveDataCompleted;
            // The worker gets a copy of the list so that changes to ImportFiles on the UI thread
            // cannot break its enumeration; the items themselves are shared and updated from the
            // background thread.
            contentDataRetriever.RunWorkerAsync(new List<ImportedContent>(ImportFiles));
        }
        #endregion

        #region Helper Methods.
        /// <summary>
        /// Called when we retrieve data from content has completed.
        /// </summary>
        /// <param name="sender">Sender that raised the event.</param>
        /// <param name="e">Event argument.</param>
        private void OnRetrieveDataCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Import is only enabled after the worker has ended, so no file is imported before its
            // Import flag and thumbnail are set. A file that failed stopped the worker; the files
            // not reached stay unticked, and the user is told why.
            if (e.Error != null)
            {
                MessageBox.Show(Application.Current.MainWindow, e.Error.Message, "Examining the files failed", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            btnImport.IsEnabled = true;
        }
        /// <summary>
        /// Retrieve data from content.
        /// </summary>
        /// <param name="sender">Sender that sent message.</param>
        /// <param name="e">Event argument.</param>
        private static void RetrieveDataFromContent(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so it must not touch controls; it only sets properties
            // on the content items.
            var importedContent = (List<ImportedContent>)e.Argument;
            foreach (var content in importedContent)
            {
                // Missing files keep their default values and are never ticked for import.
                if (content.IsFileFound)
                {
                    var item = new InventoryItem(content.Path, null);
                    item.UpdateMediaInformation();
                    // Show the duration, frames per second, resolution
                    item.UpdateThumbnail();
                    content.Duration = item.Duration;
                    content.FramesPerSecond = item.FramesPerSecond;
                    content.Resolution = item.Resolution;
                    content.ThumbnailSource = item.Thumbnail;
                    // Set to true here and then always cleared below, so after the loop every item
                    // reads false whether or not it was found.
                    content.IsWaitingForDecode = true;
                    content.IsDecodingSuccessful = item.CanDecode;
                    content.Import = true;
                }
                content.IsWaitingForDecode = false;
            }
        }
        /// <summary>
        /// Called when we click on the close button(cancel)
        /// </summary>
        /// <param name="sender">Sender that raised the event.</param>
        /// <param name="e">Event argument.</param>
        private void OnBtnCancelClick(object sender, RoutedEventArgs e)
        {
            RaiseFinishedImportingEvent(new EventArgs());
        }

        /// <summary>
        /// Called when we click on import button.
        /// </summary>
        /// <param name="sender">Sender that raised the event.</param>
        /// <param name="e">Event argument.</param>
        private void OnBtnImportClick(object sender, RoutedEventArgs e)
        {
            // Call main controller to import our stuff.
            this.EnableBusyIndicator("Importing selected files ...");
            // Runs on the UI thread, so the busy indicator set above may not render before the
            // loop ends, since the dispatcher is not free to repaint.
            foreach (var file in this.ImportFiles)
            {
                if(file.Import)
                {
                    MainController.Instance.ImportInventoryItem(file.Path, file.ThumbnailSource);
                }
            }
            this.DisableBusyIndicator();
            RaiseFinishedImportingEvent(new EventArgs());
        }

        /// <summary>
        /// Raises the FinishedImporting event.
        /// </summary>
        /// <param name="e">The event argument.</param>
        private void RaiseFinishedImportingEvent(EventArgs e)
        {
            // Copying the delegate first avoids a null call if the last handler is removed between
            // the check and the call.
            EventHandler<EventArgs> handler = FinishedImporting;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region BusyIndicator Methods.
        /// <summary>
        /// Enables the busy indicator.
        /// </summary>
        /// <param name="message">The message to display.</param>
        private void EnableBusyIndicator(string message)
        {
            busyIndicator.IsBusy = true;
            busyIndicator.IsIndeterminate = true;
            busyIndicator.BusyContent = message;
        }

        /// <summary>
        /// Disables the busy indicator.
        /// </summary>
        private void DisableBusyIndicator()
        {
            busyIndicator.IsBusy = false;
            busyIndicator.IsIndeterminate = false;
        }
        #endregion
    }
}
