/*
 * Declares device setting changes. Each is a void call that reports through Completed or Failed,
 * and each instance carries a Guid Id, as ICommander does.
 */
using System;

namespace SELVEVIK.Controllers.Network.Http.Configure
{
    public interface IConfigurator
    {
        event EventHandler<CompletedEventArgs> Completed;
        event EventHandler<FailedEventArgs> Failed;

        Guid Id { get; }

        void ChangeName(string name);

        void ChangeRole(string role);

        void ChangeMode(string mode);

        void ChangeDhcp(bool dhcp);

        /// <summary>
        /// The IP, subnet and gateway are plain strings, so this signature enforces no address
        /// format.
        /// </summary>
        void ChangeNetwork(string ip, string subnet, string gateway);

        void ChangeRotation(int rotation);

        void SynchronizeTime();
    }
}
