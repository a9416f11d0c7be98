/*
 * Carries the wall offset whose creation or change is being announced.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Preview
{
    public class WallOffsetChangedEventArgs : EventArgs
    {
        public WallOffset WallOffset { get; set; }
    }
}
