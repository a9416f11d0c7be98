using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Wall
{
    /// <summary>
    /// Carries the changed wall together with the wall data it belongs to.
    /// </summary>
    public class WallUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// The name is qualified because inside SELVEVIK.Controllers.Wall a bare Wall would resolve
        /// to the namespace, not the model.
        /// </summary>
        public Models.Wall Wall { get; set; }

        public WallData WallData { get; set; }
    }
}
