using System;

namespace SELVEVIK.Common.Dispatch
{
    /// <summary>
    /// Runs work on the thread that belongs to one <see cref="DispatcherId"/>.
    /// </summary>
    public interface IDispatcher
    {
        /// <summary>
        /// Queues the action and returns at once; actions run in the order they were queued.
        /// </summary>
        void BeginInvoke(Action action);

        /// <summary>
        /// Runs the action and returns when it has run; inline when called on the dispatcher's own thread.
        /// </summary>
        void Invoke(Action action);
    }
}
