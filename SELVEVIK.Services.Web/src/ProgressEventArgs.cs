using System;

namespace SELVEVIK.Services.Web
{
    /// <summary>
    /// Progress of one transfer; ProgressPercentage is a fraction from 0 to 1.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public long BytesTransferred { get; set; }
        public double ProgressPercentage { get; set; }
        public long TotalBytes { get; set; }
    }
}
