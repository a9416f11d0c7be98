/*
 * Each member is a distinct bit, so combinations are unique; for example, Project | Schedule gives
 * 9.
 */
using System;

namespace SELVEVIK.Controllers.Network
{
    [Flags]
    public enum UploadOptions
    {
        /// <summary>
        /// HasFlag(None) is true for every value, so test for None by equality.
        /// </summary>
        None = 0,
        Project = 1,
        Surface = 2,
        Output = 4,
        Schedule = 8,
        Firmware = 16
    }
}
