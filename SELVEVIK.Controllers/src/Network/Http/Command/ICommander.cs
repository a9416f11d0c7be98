/*
 * Identify and Reboot return void, so outcomes arrive through Completed or Failed. The Guid Id
 * distinguishes one instance from another.
 */
using SELVEVIK.Models;
using System;

namespace SELVEVIK.Controllers.Network.Http.Command
{
    public interface ICommander
    {
        event EventHandler<CompletedEventArgs> Completed;
        event EventHandler<FailedEventArgs> Failed;

        Guid Id { get; }

        void Identify();

        void Reboot();
    }
}
