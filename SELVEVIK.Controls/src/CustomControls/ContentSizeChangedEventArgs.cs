/*
 * Carries the new size of some content for a size-changed event.
 */
using System;
using System.Windows;

namespace SELVEVIK.Controls.CustomControls
{
    public class ContentSizeChangedEventArgs : EventArgs
    {
        public Size NewSize { get; set; }
    }
}
