/*
 * Wraps a WPF Dispatcher behind IDispatcher, so code can post work to the UI thread through the
 * same calls it uses for ThreadDispatcher.
 */
using System;

namespace SELVEVIK.Common.Dispatch
{
    /// <summary>
    /// The dispatcher of a WPF thread (the application's UI thread).
    /// </summary>
    public class WpfDispatcher : IDispatcher
    {
        private readonly System.Windows.Threading.Dispatcher dispatcher;

        public WpfDispatcher(System.Windows.Threading.Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public void BeginInvoke(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        public void Invoke(Action action)
        {
            // CheckAccess is true on the dispatcher's own thread; running inline there avoids a
            // blocking wait on itself.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
