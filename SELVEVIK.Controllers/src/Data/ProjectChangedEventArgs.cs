/*
 * Event data telling handlers whether the project is marked changed.
 */
using System;

namespace SELVEVIK.Controllers.Data
{
    public class ProjectChangedEventArgs : EventArgs
    {
        public bool IsChanged { get; set; }
    }
}
