/*
 * Event data carrying the online, authenticated network configurations found for updating.
 */
using System;
using System.Collections.Generic;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Firmware
{
    public class UpdateablePanelsEventArgs : EventArgs
    {
        public List<NetworkConfiguration> NetworkConfigurations { get; set; }
    }
}
