/*
 * Carries a count of master panels as an integer.
 */
namespace SELVEVIK.Controllers.Network
{
    using System;

    public class MultipleAssignedMasterPanelsEventArgs : EventArgs
    {
        public int MasterPanels { get; set; }
    }
}
