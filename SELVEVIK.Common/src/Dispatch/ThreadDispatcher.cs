/*
 * A dispatcher that owns one background thread and runs queued actions on it, one at a time, in
 * the order they were added. BeginInvoke only adds to the queue. Invoke adds a wrapper to the same
 * queue and blocks the caller until the wrapper has run. Any exception from the action is carried
 * back and rethrown on the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace SELVEVIK.Common.Dispatch
{
    /// <summary>
    /// A dispatcher with a thread of its own that runs the queued actions one after another.
    /// </summary>
    public class ThreadDispatcher : IDispatcher
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        /// <summary>
        /// A background thread, so it does not keep the process alive; named after the id to tell
        /// dispatcher threads apart.
        /// </summary>
        private readonly Thread thread;

        public ThreadDispatcher(DispatcherId id)
        {
            thread = new Thread(Run) { IsBackground = true, Name = id.ToString() };
            thread.Start();
        }

        public void BeginInvoke(Action action)
        {
            queue.Add(action);
        }

        public void Invoke(Action action)
        {
            // On its own thread, queuing and waiting would block forever, because this thread is
            // the only one that empties the queue.
            if (Thread.CurrentThread == thread)
            {
                action();
                return;
            }

            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                // The wrapper catches the exception itself, so Run never logs it; it is rethrown
                // below on the waiting thread instead.
                queue.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            if (error != null)
            {
                // Capture keeps the original stack trace when the exception is thrown again on the
                // calling thread.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private void Run()
        {
            // GetConsumingEnumerable blocks while the queue is empty and hands out each action
            // once.
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // A failing BeginInvoke action is only written to the error stream, and the
                    // loop goes on with the next action.
                    Console.Error.WriteLine("{0}: {1}", thread.Name, e);
                }
            }
        }
    }
}
