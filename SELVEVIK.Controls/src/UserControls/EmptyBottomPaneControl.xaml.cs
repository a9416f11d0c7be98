/*
 * An empty user control whose only behavior is loading its XAML layout on construction.
 */
namespace SELVEVIK.Controls.UserControls
{
    #region Using Directives

    using System.Windows.Controls;

    #endregion

    public partial class EmptyBottomPaneControl : UserControl
    {
        public EmptyBottomPaneControl()
        {
            this.InitializeComponent();
        }
    }
}
