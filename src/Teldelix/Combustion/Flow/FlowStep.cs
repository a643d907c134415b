using System;

namespace Teldelix.Combustion.Flow
{
    /// <summary>
    /// A step used by the automation framework.
    /// Every step has Completed and Failed delegates that should be invoked by their concrete class
    /// in order to define behaviors for successful and unsuccessful actions.
    /// </summary>
    public abstract class FlowStep : IDisposable
    {
        private bool _isRunning;
        private bool _hasCompleted;
        private bool _hasFailed;

        /// <summary>
        /// A callback that is invoked when this step completes successfully.
        /// </summary>
        public Action Completed;

        /// <summary>
        /// A callback that is invoked when this step fails.
        /// </summary>
        public Action Failed;

        /// <summary>
        /// Gets or sets a value indicating whether this step's execute method has been called and has not yet finished.
        /// </summary>
        /// <value>
        /// True if this step has been started and has not yet encountered a terminating condition or if this value has been manually set to true, false otherwise.
        /// </value>
        /// <remarks>
        /// This value returns to false after the step has encountered a terminating condition and is not reflective of whether the step  completed successfully
        /// or if the step failed so checks on this value must also check to see if the step has completed or if the step has failed.
        /// </remarks>
        public bool IsRunning {
            get {
                return _isRunning;
            }
            protected set {
                _isRunning = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this step has completed successfully.
        /// </summary>
        /// <value>True if this step has encountered a terminating condition indicating that this step has completed successfully.</value>
        /// <remarks>
        /// Once a step has reached a terminating condition there is no way to differentiate between it's previous run's results without
        /// calling Reset() on the step.  This returns to false once Reset() is called and does not indicate the result of the last call
        /// to Execute()
        /// </remarks>
        public bool HasCompleted {
            get {
                return _hasCompleted;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this step has failed.
        /// </summary>
        /// <value>True if this step has encountered a terminating condition indicating that this step has failed.</value>
        /// <remarks>
        /// Once a step has reached a terminating condition there is no way to differentiate between it's previous run's results without
        /// calling Reset() on the step.  This returns to false once Reset() is called and does not indicate the result of the last call
        /// to Execute()
        /// </remarks>
        public bool HasFailed {
            get {
                return _hasFailed;
            }
        }

        /// <summary>
        /// The base step finishes at once. Subclasses that override this have to call
        /// MarkAsCompleted or MarkAsFailed themselves.
        /// </summary>
        public virtual void Execute(params object[] data)
        {
            _isRunning = true;
            MarkAsCompleted();
        }

        /// <summary>
        /// Disposes of this step and prepares it to be destroyed.
        /// </summary>
        public void Dispose()
        {
            // Handlers are cleared before OnDispose runs, so a subclass that finishes during
            // disposal notifies nobody.
            Completed = null;
            Failed = null;
            OnDispose();
        }

        /// <summary>
        /// Resets this step to it's initial state so that it may be used again.
        /// </summary>
        public void Reset()
        {
            // Reset is ignored while running. It clears both results and then lets the subclass
            // reset its own state.
            if (_isRunning)
            {
                return;
            }
            _hasCompleted = false;
            _hasFailed = false;
            OnReset();
        }

        protected virtual void OnReset()
        {
        }

        protected virtual void OnDispose()
        {
        }

        #region Protected methods

        /// <summary>
        /// Marks this step as completed, sets is running to false, and calls the Completed delegate.
        /// </summary>
        /// <remarks>Does nothing if has failed or has completed is true</remarks>
        protected void MarkAsCompleted()
        {
            // The first outcome wins. After either result is set, both Mark methods do nothing
            // until Reset.
            if (_hasCompleted || _hasFailed)
            {
                return;
            }
            _hasCompleted = true;
            // IsRunning is cleared before the handler runs, so a handler that calls Reset or
            // Execute sees the step as finished.
            _isRunning = false;
            if (Completed != null)
            {
                Completed();
            }
        }

        /// <summary>
        /// Marks this step as failed, sets is running to false, and calls the Failed delegate.
        /// </summary>
        /// <remarks>Does nothing if has failed or has completed is true</remarks>
        protected void MarkAsFailed()
        {
            // Same guard as MarkAsCompleted, so a step can never fail after it has completed.
            if (_hasCompleted || _hasFailed)
            {
                return;
            }
            _hasFailed = true;
            // IsRunning is cleared before Failed runs, for the same reason as in MarkAsCompleted.
            _isRunning = false;
            if (Failed != null)
            {
                Failed();
            }
        }

        #endregion
    }
}
