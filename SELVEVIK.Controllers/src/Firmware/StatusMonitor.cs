/*
 * Polls one panel's web service on a background task until it goes offline or comes online, and
 * reports the result as an event. WaitForOffline and WaitForOnline each create their own
 * WebService from the stored address, port and MAC and loop on IsOnline, checking the elapsed time
 * after every poll. Reaching the timeout raises Timeout instead of the result. Events are queued
 * on the dispatcher when one was given, otherwise raised on the polling task. Both calls return at
 * once; the outcome arrives only through Online, Offline or Timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;

namespace SELVEVIK.Controllers.Firmware
{
    public class StatusMonitor : IStatusMonitor
    {
        private readonly IDispatcher dispatcher;
        private readonly NetworkConfiguration config;
        private readonly WebServiceFactory webServiceFactory;
        /// <summary>
        /// Shared by both waits: a loop ends when it is set, and each wait clears it on exit.
        /// </summary>
        private bool isStopping = false;

        public event EventHandler Online;
        public event EventHandler Offline;
        public event EventHandler Timeout;

        public StatusMonitor(IDispatcher dispatcher, NetworkConfiguration config, WebServiceFactory webServiceFactory)
        {
            this.dispatcher = dispatcher;
            this.config = config;
            this.webServiceFactory = webServiceFactory;
        }

        public void WaitForOffline(TimeSpan timeout)
        {
            Task.Factory.StartNew(() =>
            {
                WebService webService = webServiceFactory.Create(config.Address, config.Port, config.Mac);
                bool isOnline = true;
                DateTime startingTime = DateTime.Now;

                try
                {
                    while (isOnline && !isStopping)
                    {
                        try
                        {
                            isOnline = webService.IsOnline();
                        }
                        catch (Exception)
                        {
                            // An exception from the call counts as offline, which ends this wait
                            // as soon as the panel stops answering.
                            isOnline = false;
                        }

                        // Checked after each poll, so a poll that sees the panel offline just as
                        // time runs out raises Timeout, not Offline.
                        if (RaiseCheckingFailedWhenTimeout(timeout, startingTime))
                            return;
                    }
                }
                finally
                {
                    // Runs on every exit, including the timeout return, so the flag does not cut
                    // short the next wait.
                    isStopping = false;
                }

                // isOnline is still true here only if the loop ended through isStopping, and then
                // no event is raised.
                if (!isOnline)
                {
                    RaiseOfflineEvent();
                }
            }
                );
        }

        public void WaitForOnline(TimeSpan timeout)
        {
            Task.Factory.StartNew(() =>
            {
                WebService webService = webServiceFactory.Create(config.Address, config.Port, config.Mac);
                bool isOnline = false;
                DateTime startingTime = DateTime.Now;

                try
                {
                    while (!isOnline && !isStopping)
                    {
                        try
                        {
                            isOnline = webService.IsOnline();
                        }
                        catch
                        {
                            // Errors count as not yet online, so polling continues until the panel
                            // answers or time runs out.
                            isOnline = false;
                        }

                        if (RaiseCheckingFailedWhenTimeout(timeout, startingTime))
                            return;
                    }
                }
                finally
                {
                    isStopping = false;
                }

                // A stop before the panel answers raises nothing.
                if (isOnline)
                {
                    RaiseOnlineEvent();
                }
            }
                );
        }

        /// <summary>
        /// startingTime is the time the wait began. The timeout has passed once the elapsed time is
        /// greater than or equal to it.
        /// </summary>
        private bool RaiseCheckingFailedWhenTimeout(TimeSpan timeout, DateTime startingTime)
        {
            TimeSpan timeSpan = DateTime.Now - startingTime;
            bool hasTimedOut = timeSpan >= timeout;

            if (hasTimedOut)
                OnTimeout();

            return hasTimedOut;
        }

        private void OnTimeout()
        {
            EventHandler eventHandler = Timeout;
            // With no subscriber, nothing is queued on the dispatcher.
            if (eventHandler == null) return;
            RaiseEventWithDispatcherCheck(eventHandler);
        }

        private void RaiseOnlineEvent()
        {
            EventHandler handler = Online;
            if (handler == null) return;
            RaiseEventWithDispatcherCheck(handler);
        }

        private void RaiseOfflineEvent()
        {
            EventHandler handler = Offline;
            if (handler == null) return;
            RaiseEventWithDispatcherCheck(handler);
        }

        /// <summary>
        /// With a dispatcher, the handler is queued through BeginInvoke and this call returns
        /// without waiting; without one, it runs on the polling task.
        /// </summary>
        private void RaiseEventWithDispatcherCheck(EventHandler handler)
        {
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(() => handler(this, EventArgs.Empty));
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
