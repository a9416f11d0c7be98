/*
 * Holds two Version values, the program's version and an online version, for comparison.
 */
namespace SELVEVIK.Controllers.Network
{
    using System;

    public class NewVersionAvailableEventArgs : EventArgs
    {
        public Version ProgramVersion { get; set; }

        public Version OnlineVersion { get; set; }
    }
}
