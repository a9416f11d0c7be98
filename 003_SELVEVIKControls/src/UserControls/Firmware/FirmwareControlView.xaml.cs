namespace SELVEVIK.Controls.UserControls.Firmware
{
    #region Using Directives

    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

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
        }
        #endregion //Constructor

    }
}
