using System;
using UnityEngine;

namespace Teldelix.Combustion.Collections
{
    /// <summary>
    /// Same contract as EventObserver, but each handler takes a single TArg and no sender.
    /// </summary>
    public class EventObserverArg1<TArg> : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this event observer is disposed. If true, this object is considered unusable.
        /// </summary>
        /// <value><b>true</b> if the object is disposed; otherwise, <b>false</b>.</value>
        public bool IsDisposed { get { return _isDisposed; } }

        /// <summary>
        /// Releases all resources associated with the EventObserver.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Only the persistent list is cleared. Call on a disposed instance throws, so leftover
            // one-off handlers never run.
            _callbacks.Clear();

            OnDispose();

            _isDisposed = true;
            System.GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose() { }

        /// <summary>
        /// Subscribes an event handler for the next Call invocation. 
        /// </summary>
        /// <param name="callback">The callback to invoke on execution of the subscriber list.</param>
        /// <returns><b>true</b> if the callback was added to the subscriber list, otherwise <b>false</b>.</returns>
        public bool Subscribe(Handler callback)
        {
            if (_isDisposed)
            {
                throw new InvalidOperationException(
                    "The event observer has already been disposed of. You cannot subscribe to this observer.");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            // Duplicates are checked across both lists, so a handler is never held twice.
            if (_callbacks.Exists(entry => entry.Equals((callback))) ||
                _oneOffCallbacks.Exists(entry => entry.Equals((callback))))
            {
                return false;
            }

            _callbacks.Add(callback);
            return true;
        }

        /// <summary>
        /// Subscribes an EventHandler to the next Call invocation, then it is automatically unsubscribed.
        /// </summary>
        /// <param name="callback">The callback to invoke on execution of the subscriber list.</param>
        /// <returns><b>true</b> if the callback was added to the subscriber list, otherwise <b>false</b>.</returns>
        public bool SubscribeOnce(Handler callback)
        {
            if (_isDisposed)
            {
                throw new InvalidOperationException(
                    "The event observer has already been disposed of. You cannot subscribe to this observer.");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (_callbacks.Exists(entry => entry.Equals((callback))) ||
                _oneOffCallbacks.Exists(entry => entry.Equals((callback))))
            {
                return false;
            }

            _oneOffCallbacks.Add(callback);
            return true;
        }

        /// <summary>
        /// Unsubscribes an event handler within the subscriber list.
        /// </summary>
        /// <param name="callback">The callback to remove from the subscriber list.</param>
        /// <returns><b>true</b> if the event handler was unsubscribed, otherwise <b>false</b>.</returns>
        public bool Unsubscribe(Handler callback)
        {
            if (_isDisposed)
            {
                return false;
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            var count = _callbacks.RemoveAll(entry => entry.Equals(callback));
            if (count == 0)
            {
                // The one-off list is searched only if the persistent list had no match.
                count = _oneOffCallbacks.RemoveAll(entry => entry.Equals(callback));
            }

            return count > 0;
        }

        /// <summary>
        /// Clears the subscriber list.
        /// </summary>
        public void Clear()
        {
            if (_isDisposed)
            {
                return;
            }

            _callbacks.Clear();
            _oneOffCallbacks.Clear();
        }

        /// <summary>
        /// Called to invoke callback invocations for subscribers.
        /// </summary>
        /// <param name="arg">The event argument.</param>
        /// <exception cref="ArgumentNullException">Thrown if no argument is specified.</exception>
        public void Call(TArg arg)
        {
            if (_isDisposed)
            {
                throw new InvalidOperationException("Cannot execute Call on a disposed EventObserver.");
            }

            // For a value-type TArg this null check is always false; a reference-type TArg rejects
            // null.
            if(arg == null)
            {
                throw new ArgumentNullException("arg");
            }

            // one-off callback invocations
            for (var i = 0; i < _oneOffCallbacks.Count; i++)
            {
                _oneOffCallbacks[i](arg);
            }

            // Cleared after all one-off handlers have run. If one throws, the remaining one-off
            // handlers stay queued for the next Call.
            _oneOffCallbacks.Clear();

            // subscriber callback invocations
            // The list is read live, so a handler added during this loop runs in the same Call and
            // one removed before its turn does not; none is skipped or run twice.
            var called = new System.Collections.Generic.List<Handler>();
            Handler next;
            while ((next = _callbacks.Find(entry => !called.Contains(entry))) != null)
            {
                called.Add(next);
                next(arg);
            }
        }

        public delegate void Handler(TArg arg);

        #region PRIVATE

        private bool _isDisposed;

        protected readonly System.Collections.Generic.List<Handler> _callbacks = new System.Collections.Generic.List<Handler>();
        protected readonly System.Collections.Generic.List<Handler> _oneOffCallbacks = new System.Collections.Generic.List<Handler>();

        #endregion
    }
}
