/*
 * Sends identify and reboot requests to one panel over its web service and reports the outcome as
 * Completed or Failed events. Calls return before the request finishes, and results are queued
 * onto the logic dispatcher, which must be registered before construction.
 */
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;
using System;
using System.Threading.Tasks;

namespace SELVEVIK.Controllers.Network.Http.Command
{
    public class Commander : ICommander
    {
        private readonly IDispatcher logicDispatcher;

        private readonly WebService client;

        private readonly string address;

        private readonly ushort port;

        public event EventHandler<CompletedEventArgs> Completed;

        public event EventHandler<FailedEventArgs> Failed;

        /// <summary>
        /// A fresh Guid for each instance keeps two commanders for the same panel distinguishable.
        /// </summary>
        public Guid Id { get; private set; }

        public Commander(NetworkConfiguration config)
        {
            Id = Guid.NewGuid();

            address = config.Address;
            port = config.Port;
            client = new WebService(config.Address, config.Port, config.Mac, AuthService.Instance);

            try
            {
                logicDispatcher = Common.SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                // Any lookup error is replaced by this exception, so the original error is lost.
                throw new Exception("The logic dispatcher has not been registered.");
            }
        }

        public void Identify()
        {
            SendCommand(w => w.Identify());
        }

        public void Reboot()
        {
            SendCommand(w => w.Reboot());
        }

        /// <summary>
        /// Being async void, this cannot be awaited by the caller, and every exception from the
        /// request becomes a Failed event with the panel's host and port instead of escaping.
        /// </summary>
        private async void SendCommand(Func<WebService, Task> action)
        {
            try
            {
                await action(client);

                RaiseCompletedEvent(new CompletedEventArgs
                {
                    Address = address,
                    Port = port
                });
            }
            catch (Exception ex)
            {
                RaiseFailedEvent(new FailedEventArgs
                {
                    Host = address,
                    Port = port,
                    Exception = ex
                });
            }
        }

        private void RaiseCompletedEvent(CompletedEventArgs e)
        {
            // The local copy means an unsubscribe between the null check and the queued call
            // cannot leave a null delegate to invoke.
            var handler = Completed;

            if (handler != null)
            {
                logicDispatcher.BeginInvoke(() => handler.Invoke(this, e));
            }
        }

        private void RaiseFailedEvent(FailedEventArgs e)
        {
            var handler = Failed;

            if (handler != null)
            {
                logicDispatcher.BeginInvoke(() => handler.Invoke(this, e));
            }
        }
    }
}
