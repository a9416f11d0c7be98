using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SELVEVIK.Controls.Windows
{
    /// <summary>
    /// Interaction logic for ImportContentWindow.xaml
    /// </summary>
    public partial class ImportContentWindow
    {
        #region Properties

        /// <summary>
        /// Gets or sets the snapshot.
        /// </summary>
        /// <value>
        /// The snapshot.
        /// </value>
        public BitmapSource Snapshot { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Private so every instance is created with files to import through the public
        /// constructor.
        /// </summary>
        private ImportContentWindow()
        {
            InitializeComponent();
            // Subscribes before LoadFiles runs in the public constructor, so a finish raised
            // during loading still closes the window.
            importContentControl.FinishedImporting += OnFinishedImporting;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportContentWindow"/> class.
        /// </summary>
        /// <param name="fileNames">The file names.</param>
        public ImportContentWindow(string[] fileNames) : this()
        {
            // Loads the files as part of construction; the window shows the import control already
            // filled.
            importContentControl.LoadFiles(fileNames);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Detaches first so a finish event raised during closing does not call Close again.
            importContentControl.FinishedImporting -= OnFinishedImporting;
            base.OnClosing(e);
        }

        /// <summary>
        /// Called when [finished importing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnFinishedImporting(object sender, EventArgs e)
        {
            Close();
        }

        #endregion
    }
}
