/*
 * Preview mode change data; WallOffset and WallData are set only when disabling, otherwise null.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Preview
{
    public class PreviewModeChangedEventArgs : EventArgs
    {
        public PreviewMode PreviewMode { get; set; }
        public WallOffset WallOffset { get; set; }
        public WallData WallData { get; set; }
    }
}
