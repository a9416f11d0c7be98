using System.Windows;

namespace SELVEVIK.Controls.UserControls.Network
{
    /// <summary>
    /// One data context shared by the network views: its DataContext is the selected
    /// NetworkConfigurationViewModel, and DataContextChanged tells every view of a new selection.
    /// </summary>
    public class SharedDataContext : FrameworkElement
    {
    }
}
