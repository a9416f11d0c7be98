using System;
using System.Collections.Generic;
using SELVEVIK.Common.Dispatch;

namespace SELVEVIK.Common
{
    /// <summary>
    /// Services shared by every part of the program; the start registers the dispatchers.
    /// </summary>
    public static class SystemServices
    {
        /// <summary>
        /// One dispatcher per id; reading an id that was never registered throws.
        /// </summary>
        public static IDictionary<DispatcherId, IDispatcher> Dispatchers { get; } = new Dictionary<DispatcherId, IDispatcher>();

        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
