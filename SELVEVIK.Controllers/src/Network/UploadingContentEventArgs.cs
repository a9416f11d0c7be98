/*
 * Carries a count of wall panels and a count of uploaders.
 */
namespace SELVEVIK.Controllers.Network
{
    using System;

    public class UploadingContentEventArgs : EventArgs
    {
        public int WallPanelsCount { get; set; }

        public int UploadersCount { get; set; }
    }
}
