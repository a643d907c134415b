using System;
using Teldelix.Combustion.Collections;

namespace Teldelix.Combustion.Input
{
    /// <summary>
    /// A wrapper object for handling a specific type of device input.
    /// </summary>
    public abstract class InputProcessor : MultiEventObserver<int>, IDisposable
    {
        /// <summary>
        /// Nothing here checks this flag, so the code driving each processor has to skip paused
        /// ones itself.
        /// </summary>
        private bool _paused;

        /// <summary>
        /// Determines if special input processing is supported by the current device.
        /// </summary>
        /// <returns>
        /// true if special input processing is supported on the current device; otherwise, false.
        /// </returns>
        public abstract bool IsSupported();

        /// <summary>
        /// Determines if the input value should be processed this frame.
        /// </summary>
        /// <returns>
        /// true if the input value should be processed this frame; otherwise, false.
        /// </returns>
        public abstract bool ShouldProcessThisFrame();

        /// <summary>
        /// Handles processing input.
        /// </summary>
        public abstract void Process();

        /// <summary>
        /// Gets or sets a value indicating whether this input type should be paused.
        /// </summary>
        /// <value><c>true</c> if paused; otherwise, <c>false</c>.</value>
        /// <remarks>Pausing input is useful for when game play transitions occur or when the app is in the background.</remarks>
        public bool IsPaused {
            get {
                return _paused;
            }
            set {
                _paused = value;
            }
        }

        /// <summary>
        /// Called when the object is being disposed.
        /// A handler for allowing subclasses to execute pre-disposal clean-up routines.
        /// </summary>
        protected override void OnDispose()
        {
        }

        /// <summary>
        /// Called before input is processed.
        /// </summary>
        public virtual void PreProcess()
        {
        }

        /// <summary>
        /// The current touch of that finger; touches are indexed by order, not by finger id.
        /// </summary>
        protected static UnityEngine.Touch GetTouchById(int fingerId)
        {
            return Array.Find(UnityEngine.Input.touches, t => t.fingerId == fingerId);
        }

        /// <summary>
        /// Dispatches an input event.
        /// </summary>
        /// <param name="args"></param>
        protected void DispatchEvent(InputEventArgs args)
        {
            // Dispatch after disposal throws and is not silently ignored.
            if (IsDisposed)
            {
                throw new InvalidOperationException("Cannot perform any actions on a disposed InputProcessor.");
            }
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            // Subscribers are keyed by event type, and the processor itself is passed as the
            // sender.
            Call(args.EventType, this, args);
        }
    }
}
