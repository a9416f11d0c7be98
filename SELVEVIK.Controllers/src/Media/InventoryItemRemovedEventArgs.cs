/*
 * Event data holding the removed InventoryItem, filled after construction through its public
 * setter.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class InventoryItemRemovedEventArgs : EventArgs
    {
        public InventoryItem InventoryItem { get; set; }
    }
}
