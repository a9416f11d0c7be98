/*
 * Builds the view from its XAML, uses the object passed in by the caller as its data context and,
 * once the control has loaded, puts keyboard focus in the name box; in the designer it stops after
 * building.
 */
using System.Windows;
using System.Windows.Controls;
using SELVEVIK.Controllers;
using System.ComponentModel;

namespace SELVEVIK.Controls.UserControls.Network
{
    /// <summary>
    /// Interaction logic for EditNetworkConfigurationControlView.xaml
    /// </summary>
    public partial class EditNetworkConfigurationControlView
    {
        public EditNetworkConfigurationControlView(object context)
        {
            this.InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // Focus is set on Loaded, since the text box cannot take focus before the control is
            // shown.
            this.Loaded += OnLoadedControl;
            this.DataContext = context;
        }

        private void OnLoadedControl(object sender, RoutedEventArgs e)
        {
            this.txtName.Focus();
        }
    }
}
