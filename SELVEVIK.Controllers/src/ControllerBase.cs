using System;
using SELVEVIK.Controllers.Memento;

namespace SELVEVIK.Controllers
{
    /// <summary>
    /// The controller base only contains things shared by all controllers.
    /// It contains the managers.
    /// </summary>
    public abstract class ControllerBase : IDisposable, IMementoController
    {
        #region Properties

        /// <summary>
        /// Represents the MementoManager for this controller.
        /// </summary>
        public IMementoManagerBase MementoManager { get; set; }
        #endregion


        #region Methods

        /// <summary>
        /// Activates the Recording on the Memento Manager
        /// </summary>
        public void ActivateRecording()
        {
            // MementoManager is optional and can be reassigned at any time, so recording calls do
            // nothing while it is null.
            if (MementoManager == null)
                return;
            MementoManager.ActivateRecording();
        }

        /// <summary>
        /// Deactivates the Recording on the Memento Manager
        /// </summary>
        public void DeactivateRecording()
        {
            if (MementoManager == null)
                return;
            MementoManager.DeactivateRecording();
        }

        /// <summary>
        /// Records the current state side on the strict synchronous flow
        /// </summary>
        public void Record()
        {
            // With no manager attached, no snapshot is taken and no error is raised.
            if (MementoManager == null)
                return;
            MementoManager.Record();
        }

        /// <summary>
        /// Every derived controller must override this without calling base.Dispose(), because the
        /// base version always throws NotImplementedException.
        /// </summary>
        public virtual void Dispose()
        {
            throw new NotImplementedException("You should always implement your dispose.");
        }

        #endregion
    }
}
