/*
 * Wraps another IPackAndGoController so that work and notifications run on separate dispatchers.
 * Each packing call is queued to the pack-and-go dispatcher without waiting. Each event from the
 * wrapped controller is re-raised on the logic dispatcher, with this wrapper as sender. Both
 * dispatchers must be registered in SystemServices before construction. Cancel is the one call
 * forwarded directly, so it is not queued behind pending packing work.
 */
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using System;
using System.Collections.Generic;

namespace SELVEVIK.Controllers.PackAndGo
{
    public class PackAndGoThreadSeparator : ControllerBase, IPackAndGoController, IDisposable
    {
        /// <summary>
        /// Settable static reference to a shared instance; the constructor does not assign it.
        /// </summary>
        public static PackAndGoThreadSeparator Instance { get; set; }

        private readonly IDispatcher packAndGoDispatcher;
        private readonly IDispatcher logicDispatcher;
        private readonly IPackAndGoController packAndGoController;

        public event EventHandler StartingPacking;
        public event EventHandler FinishedPacking;
        public event EventHandler<ProgressPackingEventArgs> ProgressPacking;
        public event EventHandler<FailedPackingEventArgs> FailedPacking;
        public event EventHandler CancelledPacking;

        public PackAndGoThreadSeparator(IPackAndGoController packAndGoController)
        {
            this.packAndGoController = packAndGoController;

            // Any failure looking up a dispatcher is rethrown as a plain Exception naming it, and
            // the original exception is discarded.
            try
            {
                packAndGoDispatcher = SystemServices.Dispatchers[DispatcherId.PackAndGo];
            }
            catch
            {
                throw new Exception("The pack and gp dispatcher has not been registered.");
            }

            try
            {
                logicDispatcher = SystemServices.Dispatchers[DispatcherId.Logic];
            }
            catch
            {
                throw new Exception("The logic dispatcher has not been registered.");
            }

            // Subscribing last means both dispatchers are already set when any forwarded event
            // needs the logic dispatcher.
            SubscribeToPackAndGoController();
        }

        private void SubscribeToPackAndGoController()
        {
            packAndGoController.StartingPacking += (s, e) =>
            {
                // The subscriber list is read each time the wrapped event fires, so subscribers
                // added after construction still receive events. A subscriber removed after this
                // read but before the queued call runs is still invoked. The null check skips
                // queueing when nobody listens.
                var handler = StartingPacking;
                if (handler != null)
                {
                    logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            packAndGoController.FinishedPacking += (s, e) =>
            {
                var handler = FinishedPacking;
                if (handler != null)
                {
                    logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            packAndGoController.ProgressPacking += (s, e) =>
            {
                var handler = ProgressPacking;
                if (handler != null)
                {
                    logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            packAndGoController.FailedPacking += (s, e) =>
            {
                var handler = FailedPacking;
                if (handler != null)
                {
                    logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };

            packAndGoController.CancelledPacking += (s, e) =>
            {
                var handler = CancelledPacking;
                if (handler != null)
                {
                    logicDispatcher.BeginInvoke(() => handler(this, e));
                }
            };
        }

        /// <summary>
        /// Clears this wrapper's own subscribers, then disposes the wrapped controller, which this
        /// wrapper therefore owns.
        /// </summary>
        public override void Dispose()
        {
            Common.Utilities.UnsubscribeAllEventHandlers(this);
            packAndGoController.Dispose();
        }

        public void CreatePackage(string packageFile, bool compress = true)
        {
            // Returns at once; the caller learns the outcome only through the forwarded events.
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.CreatePackage(packageFile, compress));
        }

        public void SavePackage()
        {
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.SavePackage());
        }

        public void AddContentFiles(List<string> files)
        {
            // The lambda captures the list reference, so changes made after this call but before
            // the dispatcher runs it change what gets added.
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.AddContentFiles(files));
        }

        public void AddOutputFolders(List<string> folders)
        {
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.AddOutputFolders(folders));
        }

        public void AddProjectFile(byte[] project, string name)
        {
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.AddProjectFile(project, name));
        }

        public void AddSurfaceFile(byte[] surface, string name)
        {
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.AddSurfaceFile(surface, name));
        }

        public void SetProjectName(string name)
        {
            packAndGoDispatcher.BeginInvoke(() => packAndGoController.SetProjectName(name));
        }

        public void Cancel()
        {
            // Runs on the caller's thread, so the wrapped controller's Cancel must cope with being
            // called while its own work runs on the pack-and-go dispatcher.
            packAndGoController.Cancel();
        }
    }
}
