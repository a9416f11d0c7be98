/*
 * Code-behind for a WPF control that shows one inventory item and lets the user relocate, copy or
 * delete it. Assigning InventoryItem copies the item's thumbnail, file name and flags into
 * dependency properties, and registers the item as drag data. The constructor subscribes each
 * instance to the controller's InventoryItemChanged event, so the control swaps in newer item
 * objects that carry the same Id; Unsubscribe detaches it. Double-clicking an item that is not
 * found opens a file dialog and passes the chosen path to the controller.
 */
using SELVEVIK.Controllers;
using SELVEVIK.Controllers.Media;
using SELVEVIK.Controls.CustomControls;
using SELVEVIK.Models;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SELVEVIK.Controls.UserControls.ContentManagement
{
  public partial class InventoryItemControl
  {
    /// <summary>
    /// Static, so one command object and its gesture list are shared by every instance of the
    /// control.
    /// </summary>
    private static readonly RoutedCommand CopyInventoryItemCommand = new RoutedCommand();

    public static readonly DependencyProperty ThumbnailProperty = DependencyProperty.Register("Thumbnail", typeof(ImageSource), typeof(InventoryItemControl), new UIPropertyMetadata(null));
    public ImageSource Thumbnail
    {
      get { return (ImageSource)GetValue(ThumbnailProperty); }
      set { SetValue(ThumbnailProperty, value); }
    }

    public static readonly DependencyProperty IsFoundProperty = DependencyProperty.Register("IsFound", typeof(bool), typeof(InventoryItemControl), new UIPropertyMetadata(default(bool)));
    public bool IsFound
    {
      get { return (bool)GetValue(IsFoundProperty); }
      set
      {
        // The overlay is switched only in this CLR setter; setting the property through SetValue
        // or a binding leaves borderNotFound unchanged.
        SetValue(IsFoundProperty, value);
        borderNotFound.Visibility = value ? Visibility.Hidden : Visibility.Visible;
      }
    }

    public static readonly DependencyProperty MediaFileLocationProperty = DependencyProperty.Register("MediaFileLocation", typeof(string), typeof(InventoryItemControl), new UIPropertyMetadata(""));
    public string MediaFileLocation
    {
      get { return (string)GetValue(MediaFileLocationProperty); }
      set { SetValue(MediaFileLocationProperty, value); }
    }

    public static readonly DependencyProperty CanDecodeProperty = DependencyProperty.Register("CanDecode", typeof(bool), typeof(InventoryItemControl), new UIPropertyMetadata(default(bool)));
    public bool CanDecode
    {
      get { return (bool)GetValue(CanDecodeProperty); }
      set
      {
        SetValue(CanDecodeProperty, value);
        borderCantDecode.Visibility = value ? Visibility.Hidden : Visibility.Visible;
      }
    }
  
    private InventoryItem inventoryItem;
    public InventoryItem InventoryItem
    {
      get { return inventoryItem; }
      set
      {
        inventoryItem = value;
        // A null item is stored, but the displayed properties and the drag data from the previous
        // item stay as they were.
        if (inventoryItem == null)
          return;

        // GetAsFrozen gives an unmodifiable copy that other threads can use. A null thumbnail
        // keeps whatever image was shown before.
        if (inventoryItem.Thumbnail != null)
          Thumbnail = (ImageSource)inventoryItem.Thumbnail.GetAsFrozen();
        MediaFileLocation = inventoryItem.FileName;
        CanDecode = inventoryItem.CanDecode;
        IsFound = inventoryItem.IsFound;

        DragDropCommandBehavior.SetData(MainContent, InventoryItem);
      }
    }

    public InventoryItemControl()
    {
      InitializeComponent();
      // In the designer, return before adding the gesture and subscribing to the controller
      // singleton.
      if (DesignerProperties.GetIsInDesignMode(this))
        return;

      CopyInventoryItemCommand.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));

      // The event keeps this control reachable until Unsubscribe removes the handler.
      MainController.Instance.InventoryItemChanged += OnInventoryItemChanged;
    }

    public void Unsubscribe()
    {
      MainController.Instance.InventoryItemChanged -= OnInventoryItemChanged;
    }

    private void OnInventoryItemChanged(object sender, InventoryItemChangedEventArgs e)
    {
      // The item is matched by Id, not by reference, so a replacement object for the same item is
      // picked up. The null check covers controls that have no item yet.
      if (InventoryItem != null && InventoryItem.Id == e.InventoryItem.Id)
        InventoryItem = e.InventoryItem;
    }

    private string latestContentDirectory;
    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
      base.OnMouseDown(e);

      // Only a double-click (ClickCount of 2 or more) on an item that is not found opens the
      // relocation dialog.
      if (e.ClickCount < 2 || IsFound)
        return;

      // Fallback chain for the start folder: the last folder picked in this control, then the
      // project directory, then the user's Documents folder, then C:\.
      string initialDirectory = latestContentDirectory;
      if (string.IsNullOrEmpty(initialDirectory))
        initialDirectory = MainController.Instance.ProjectDirectory;
      if (string.IsNullOrEmpty(initialDirectory))
        initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      if (string.IsNullOrEmpty(initialDirectory))
        initialDirectory = "C:\\";

      OpenFileDialog openFileDialog = new OpenFileDialog { InitialDirectory = initialDirectory, Filter = "All Supported Files|*.wmv" };
      // ShowDialog returns a nullable bool, which is false when the user cancels.
      if (!openFileDialog.ShowDialog().Value)
        return;

      // Remembered per control instance, so the next double-click on this control starts in the
      // same folder.
      latestContentDirectory = Path.GetDirectoryName(openFileDialog.FileName);
      MainController.Instance.UpdateInventoryItemLocationAndAllMissing(InventoryItem, openFileDialog.FileName);
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
      base.OnMouseUp(e);

      // Taking focus on mouse up lets keyboard commands such as Ctrl+C reach this control.
      Focus();
    }

    private void OnCopyExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      var inventoryItemData = new InventoryItemClipboardData(inventoryItem);
      Clipboard.SetData(InventoryItemClipboardData.DataFormat, inventoryItemData);
    }

    private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      MainController.Instance.RemoveInventoryItem(InventoryItem);
    }

  }
}
