/*
 * Event data carrying the recent projects list as strings.
 */
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.Data
{
    public class RecentProjectsChangedEventArgs : EventArgs
    {
        public List<string> RecentProjects { get; set;}
    }
}
