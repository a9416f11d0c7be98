/*
 * Event data listing broken inventory items. The list starts empty rather than null, so handlers
 * can enumerate it directly.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Render
{
    public class StartRenderingFailedEventArgs : EventArgs
    {
        public List<BrokenInventoryItem> BrokenInventoryItems { get; set; }

        public StartRenderingFailedEventArgs()
        {
            BrokenInventoryItems = new List<BrokenInventoryItem>();
        }
    }
}
