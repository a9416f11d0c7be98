using System;
using System.Windows.Input;



namespace SELVEVIK.Controls
{
    /// <summary>
    /// This class is exactly the same as its base class, except that version supplied by Telerik does not make a strong reference to the event handler created by CommandManager.
    /// There should be no memory leak introduced here since we dispose the command. However, there will be memory leak if the user forgets to call dispose when listenToRequeryRequests is set to true.
    /// </summary>
    public class DelegateCommand : Telerik.Windows.Controls.DelegateCommand, IDisposable
    {
        #region Fields. 

        /// <summary>
        /// Holds the delegate passed to CommandManager.RequerySuggested so it lives as long as this
        /// command; the same instance must be used to unsubscribe in Dispose.
        /// </summary>
        private EventHandler RequeryHandlerStrongReference; 

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        /// <param name="listenToRequeryRequests">if set to <c>true</c>, the command will request a re-evaluatation of its CanExecute function whenever any part of the UI notifies that it should be re-evaluated.</param>
        public DelegateCommand(Action<object> execute, bool listenToRequeryRequests = false)
            : base(execute)
        {
            if (listenToRequeryRequests)
            {
                // The field must be assigned before subscribing, otherwise a null handler would be
                // added and nothing would be raised.
                MakeStrongReferenceToCommandManager(); 
                this.SubscribeRegisterRequerySuggested();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand" /> class.
        /// </summary>
        /// <param name="execute">The execute action.</param>
        /// <param name="canExecute">The indication whether the <see cref="ICommand"/> is executable.</param>
        /// <param name="listenToRequeryRequests">if set to <c>true</c>, requery request is enabled.</param>
        public DelegateCommand(Action<object> execute, Predicate<object> canExecute, bool listenToRequeryRequests = false)
            : base(execute, canExecute)
        {
            if (listenToRequeryRequests)
            {
                MakeStrongReferenceToCommandManager();
                this.SubscribeRegisterRequerySuggested();
            }
        } 

        #endregion

        #region Helper Methods

        /// <summary>
        /// Create an event handler strong reference to CommandManager.
        /// </summary>
        private void MakeStrongReferenceToCommandManager()
        {
            // Caching one delegate instance matters because removing a newly created delegate
            // would still match by target and method, but keeping it here is what stops the
            // collector from dropping the handler.
            RequeryHandlerStrongReference = OnRequerySuggested;
        }
        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Unregisters from requery suggested.
        /// </summary>
        public void Dispose()
        {
            // Safe to call when listenToRequeryRequests was false: the field is null and removing
            // a null handler does nothing. Calling it twice also has no effect.
            this.UnsubscribeRegisterRequerySuggested();
        }
        #endregion

        #region Implementation of RequerySuggested.
        /// <summary>
        /// Subscribes to the RequerySuggested event.
        /// </summary>
        private void SubscribeRegisterRequerySuggested()
        {
            // CommandManager raises this on the UI thread whenever input or focus changes, so the
            // handler runs often and should stay cheap.
            CommandManager.RequerySuggested += RequeryHandlerStrongReference;
        }

        /// <summary>
        /// Unsubscribes from the RequerySuggested event.
        /// </summary>
        private void UnsubscribeRegisterRequerySuggested()
        {
            CommandManager.RequerySuggested -= RequeryHandlerStrongReference;
        }

        /// <summary>
        /// Handles the RequerySuggested event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void OnRequerySuggested(object sender, EventArgs e)
        {
            // Makes bound controls call CanExecute again, which is how their enabled state follows
            // the predicate.
            this.InvalidateCanExecute();
        }
        #endregion
    }
}
