/*
 * Dialog that builds a new edit view model from the given model's Name, Address, Port and
 * Configuration, hosts an edit view on it, and closes itself when that view model raises Closing.
 */
using SELVEVIK.Controls.UserControls.Network;
using System;
using System.Windows;

namespace SELVEVIK.Controls.Windows
{
  public partial class EditNetworkConfigurationWindow
  {
    private readonly EditNetworkConfigurationControlViewModel dataContext;
    public EditNetworkConfigurationWindow(NetworkConfigurationViewModel model)
    {
      InitializeComponent();
      dataContext = new EditNetworkConfigurationControlViewModel
      {
        Name = model.Name,
        Address = model.Address,
        Port = model.Port,
        Configuration = model.Configuration
      };
      content.Children.Add(new EditNetworkConfigurationControlView(dataContext));

      dataContext.Closing += OnViewModelClosing;
    }

    private void OnViewModelClosing(object sender, EventArgs e)
    {
      // The view model is disposed first, then the window closes.
      dataContext.Dispose();
      Close();
    }

  }
}
