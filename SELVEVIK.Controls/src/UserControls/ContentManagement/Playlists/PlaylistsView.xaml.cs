using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SELVEVIK.Models;
using SELVEVIK.Controllers;

namespace SELVEVIK.Controls.UserControls.ContentManagement.Playlists
{
    /// <summary>
    /// Interaction logic for PlaylistsView.xaml
    /// </summary>
    public partial class PlaylistsView : UserControl, IDisposable
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        ///
        /// <param name="context">Page view model.</param>
        public PlaylistsView(object context)
        {
            // Builds the XAML layout first. The DataContext is assigned only outside the designer,
            // so the design-time editor never binds to the page view model; a null context leaves
            // the view unbound.
            InitializeComponent();

            //Is design mode?
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                //Set context
                DataContext = context;
            }
        }

        #endregion

        /// <summary>
        /// Releases resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
