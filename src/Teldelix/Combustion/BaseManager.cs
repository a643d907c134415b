using System;

namespace Teldelix.Combustion
{
    /// <summary>
    /// Base class from which managers derive.
    /// </summary>
    public abstract class BaseManager : IDisposable
    {
        #region Backing Members

        /// <summary>
        /// Once set, this flag blocks further Dispose, Update, FixedUpdate and LateUpdate calls
        /// from reaching the subclass.
        /// </summary>
        private bool _disposed; // Whether or not the Dispose proceedure has been run.
        #endregion

        public BaseManager() { }

        #region IDisposable Members

        /// <summary>
        /// Whether or not the object has been disposed.
        /// </summary>
        public bool IsDisposed
        {
            get { return _disposed; }
        }

        /// <summary>
        /// Runs the OnDispose procedure once and marks the object as disposed. Implements the IDisposable interface contract.
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls are no-ops, so OnDispose runs at most once after it succeeds.
            if (_disposed)
                return;

            OnDispose();

            // The flag is set only after OnDispose returns. If OnDispose throws, the object stays
            // undisposed and Dispose can run again.
            _disposed = true;
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Convenience method to update the <see cref="BaseManager"/> derived class.
        /// </summary>
        /// <param name="deltaTime">The amount of real seconds that have elapsed since the last update tick.</param>
        public void Update(ref float deltaTime)
        {
            // After disposal the update pumps return without calling the subclass, so OnUpdate
            // never sees released state.
            if (_disposed)
                return;

            OnUpdate(ref deltaTime);
        }

        /// <summary>
        /// Convenience method to fixed update the <see cref="BaseManager"/> derived class.
        /// </summary>
        /// <param name="fixedDeltaTime">The amount of real seconds that have elapsed since the last update tick.</param>
        public void FixedUpdate(ref float fixedDeltaTime)
        {
            if (_disposed)
                return;

            OnFixedUpdate(ref fixedDeltaTime);
        }

        /// <summary>
        /// Convenience method to late update the <see cref="BaseManager"/> derived class.
        /// </summary>
        /// <param name="deltaTime">The amount of real seconds that have elapsed since the last update tick.</param>
        public void LateUpdate(ref float deltaTime)
        {
            if (_disposed)
                return;

            OnLateUpdate(ref deltaTime);
        }

        /// <summary>
        /// Called when the Dispose method has been called.
        /// </summary>
        protected abstract void OnDispose();

        /// <summary>
        /// Optional method called when the Update pump has executed.
        /// </summary>
        /// <param name="deltaTime">The amount of real seconds that have elapsed since the last update tick.</param>
        protected virtual void OnUpdate(ref float deltaTime){}

        /// <summary>
        /// Optional method called when the FixedUpdate pump has executed.
        /// </summary>
        /// <param name="fixedDeltaTime">The amount of real seconds that have elapsed since the last update tick.</param>
        protected virtual void OnFixedUpdate(ref float fixedDeltaTime){}

        /// <summary>
        /// Optional method called when the LateUpdate pump has executed.
        /// </summary>
        /// <param name="deltaTime">The amount of real seconds that have elapsed since the last update tick.</param>
        protected virtual void OnLateUpdate(ref float deltaTime){}
    }
}
