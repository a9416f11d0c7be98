/*
 * Event data that carries the NetworkConfiguration a control command concerns; the failed variant
 * derives from it.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network
{
    public class ControlCommandEventArgs : EventArgs
    {
        public NetworkConfiguration NetworkConfiguration { get; set; }
    }
}
