/*
 * Defines a button that asks the main controller to check the status of the panels when it is
 * clicked. It also exposes an IsChecking flag that a style can bind to.
 */
using System.Windows;
using System.Windows.Controls;
using SELVEVIK.Controllers;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.CustomControls
{
    public class NetworkConfigurationStatusIndicatorControl : Button
    {
        /// <summary>
        /// The default value is false.
        /// </summary>
        public static readonly DependencyProperty IsCheckingProperty = DependencyProperty.Register(
            nameof(IsChecking),
            typeof(bool),
            typeof(NetworkConfigurationStatusIndicatorControl),
            new UIPropertyMetadata(default(bool)));

        public bool IsChecking
        {
            get => (bool)this.GetValue(IsCheckingProperty);
            set => this.SetValue(IsCheckingProperty, value);
        }

        static NetworkConfigurationStatusIndicatorControl()
        {
            // Makes WPF look up the theme default style by this type, not by Button's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NetworkConfigurationStatusIndicatorControl), new FrameworkPropertyMetadata(typeof(NetworkConfigurationStatusIndicatorControl)));
        }

        public NetworkConfigurationStatusIndicatorControl()
        {
            // This is set as a local value, so a Command set by a style setter will not replace
            // it.
            this.Command = new DelegateCommand(OnCheckStatusExecuted, false);
        }

        private static void OnCheckStatusExecuted(object sender)
        {
            MainController.Instance.CheckStatusOfPanels();
        }
    }
}
