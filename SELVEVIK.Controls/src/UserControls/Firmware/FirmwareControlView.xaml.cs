namespace SELVEVIK.Controls.UserControls.Firmware
{
    #region Using Directives

    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    using Telerik.Windows.Controls;

    #endregion

    /// <summary>
    /// Interaction logic for FirmwareControlView.xaml
    /// </summary>
    public partial class FirmwareControlView : UserControl
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareControlView"/> class.
        /// </summary>
        /// <param name="context">The view model</param>
        public FirmwareControlView(object context)
        {
            this.InitializeComponent();

            // In the designer the data context is left unset, so the supplied object is not bound
            // there. At run time any object is accepted as is.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            this.DataContext = context;
            ((FirmwareControlViewModel)context).SelectedFirmwareUpdateConfigurations.CollectionChanged += this.OnSelectedConfigurationsChanged;
        }
        #endregion //Constructor

        private bool isSynchronizingSelection;

        /// <summary>
        /// The panels the view model pre-selects are selected in the grid too.
        /// </summary>
        private void OnSelectedConfigurationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.isSynchronizingSelection || e.NewItems == null)
            {
                return;
            }

            this.isSynchronizingSelection = true;
            foreach (var item in e.NewItems)
            {
                this.gridView.SelectedItems.Add(item);
            }

            this.isSynchronizingSelection = false;
        }

        /// <summary>
        /// The rows the user selects are the panels the view model updates.
        /// </summary>
        private void OnGridViewSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            if (this.isSynchronizingSelection)
            {
                return;
            }

            this.isSynchronizingSelection = true;
            var selected = ((FirmwareControlViewModel)this.DataContext).SelectedFirmwareUpdateConfigurations;
            selected.Clear();
            foreach (FirmwareUpdateConfiguration configuration in this.gridView.SelectedItems)
            {
                selected.Add(configuration);
            }

            this.isSynchronizingSelection = false;
        }

    }
}
