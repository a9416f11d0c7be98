using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controls.UserControls.ContentManagement
{
    /// <summary>
    /// Serializable so an inventory item can be placed on the clipboard under DataFormat. Only
    /// the id and the file location are stored; the controller finds the item by its location.
    /// </summary>
    [Serializable]
    public class InventoryItemClipboardData
    {
        public const string DataFormat = "InventoryItemClipboardData";

        public string Id { get; set; }

        public string Location { get; set; }

        public InventoryItemClipboardData(InventoryItem inventoryItem)
        {
            Id = inventoryItem.Id;
            Location = inventoryItem.Location;
        }

        public InventoryItem ToInventoryItem()
        {
            return new InventoryItem(Location, null) { Id = Id };
        }
    }
}
