/*
 * Event data carrying a SaveWorkflowPackage to an event's handlers.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Data
{
    public class SaveWorkflowPackageEventArgs : EventArgs
    {
        public SaveWorkflowPackage Package { get; set; }
    }
}
