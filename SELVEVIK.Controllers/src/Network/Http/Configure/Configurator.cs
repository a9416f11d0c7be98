/*
 * Pushes setting changes (name, role, mode, DHCP, addresses, rotation, clock sync) to one panel's
 * web service without waiting, and reports each result as a Completed or Failed event queued on
 * the logic dispatcher. The dispatcher must be registered before construction, and each instance
 * keeps one client bound to the configured address, port and MAC.
 */
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Models;
using SELVEVIK.Services.Web;
using System;
using System.Threading.Tasks;

namespace SELVEVIK.Controllers.Network.Http.Configure
{
    public class Configurator : IConfigurator
    {
        private readonly IDispatcher logicDispatcher;

        private readonly WebService client;

        private readonly string address;

        private readonly ushort port;

        public event EventHandler<CompletedEventArgs> Completed;

        public event EventHandler<FailedEventArgs> Failed;

        public Guid Id { get; private set; }

        public Configurator(NetworkConfiguration config)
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
                // Whatever the dispatcher lookup threw is replaced here, so the original error is
                // lost.
                throw new Exception("The logic dispatcher has not been registered.");
            }
        }

        public void ChangeName(string name)
        {
            SendCommand(w => w.PatchName(name));
        }

        public void ChangeRole(string role)
        {
            SendCommand(w => w.PatchRole(role));
        }

        public void ChangeMode(string mode)
        {
            SendCommand(w => w.PutMode(mode));
        }

        public void ChangeDhcp(bool dhcp)
        {
            SendCommand(w => w.PatchDhcp(dhcp));
        }

        /// <summary>
        /// The three strings are passed on unchanged, and this class does no address validation.
        /// </summary>
        public void ChangeNetwork(string ip, string subnet, string gateway)
        {
            SendCommand(w => w.PatchNetwork(ip, subnet, gateway));
        }

        public void ChangeRotation(int rotation)
        {
            SendCommand(w => w.PatchRotation(rotation));
        }

        public void SynchronizeTime()
        {
            SendCommand(w => w.PatchDateTimeSynchronization());
        }

        /// <summary>
        /// Each call runs independently, so several changes can be in flight at once and finish in
        /// any order; the event arguments name only the host and port, not which change succeeded
        /// or failed.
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
            // Reading the event into a local before the check means the lambda queued below
            // invokes that snapshot, never a field that became null in the meantime.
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
