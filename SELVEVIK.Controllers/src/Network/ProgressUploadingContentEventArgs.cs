/*
 * Pairs one network configuration with its own progress value and a separate total progress value.
 */
using System;
using SELVEVIK.Models;

namespace SELVEVIK.Controllers.Network
{
    public class ProgressUploadingContentEventArgs : EventArgs
    {
        public NetworkConfiguration NetworkConfiguration { get; set; }

        public double Progress { get; set; }

        public double TotalProgress { get; set; }
    }
}
