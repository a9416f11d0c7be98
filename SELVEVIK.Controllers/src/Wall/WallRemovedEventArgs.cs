/*
 * Carries the wall data of a removed wall to listeners.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Wall
{
    public class WallRemovedEventArgs : EventArgs
    {
        public WallData WallData { get; set; }
    }
}
