/*
 * Event data with cached LcfItemReference lists keyed by string; null unless the raiser sets it.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Controllers.Render;

namespace SELVEVIK.Controllers.Slicer
{
    public class FinishedRenderingPlaylistItemEventArgs : EventArgs
    {
        public Dictionary<string, List<LcfItemReference>> CachedLcfItemReferences { get; set; }
    }
}
