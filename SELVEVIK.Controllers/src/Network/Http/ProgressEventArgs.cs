/*
 * Holds an address, a port and a completion percentage, and ToString writes all three into one
 * readable line with the percentage first.
 */
namespace SELVEVIK.Controllers.Network.Http
{
    using System;

    public class ProgressEventArgs : EventArgs
    {
        public string Address { get; set; }

        public uint Port { get; set; }

        public double PercentageCompleted { get; set; }

        public override string ToString()
        {
            return string.Format("PercentageCompleted = {0} , Address = {1}, Port = {2}", PercentageCompleted, Address, Port);
        }
    }
}
