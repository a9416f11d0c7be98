/*
 * Event data that carries the one InventoryItem an addition refers to, set only by the
 * constructor.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Media
{
    public class InventoryItemAddedEventArg : EventArgs
    {
        #region Constructors

        public InventoryItemAddedEventArg(InventoryItem item)
        {
            Item = item;
        }

        #endregion

        public InventoryItem Item { get; private set; }
    }
}
