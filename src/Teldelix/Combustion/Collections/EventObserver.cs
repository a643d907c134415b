using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Combustion.Collections
{
    /// <summary>
    /// Holds persistent and one-off EventHandler subscribers. A handler can be in only one of the
    /// two lists, and never twice.
    /// </summary>
    public class EventObserver : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this event observer is disposed. If true, this object is considered unusable.
        /// </summary>
        /// <value><b>true</b> if the object is disposed; otherwise, <b>false</b>.</value>
        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        /// <summary>
        /// Releases all resources associated with the EventObserver.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Only the persistent list is cleared here. One-off subscribers remain in their list,
            // but after dispose Call throws, so they are never invoked.
            _callbacks.Clear();

            OnDispose();

            _isDisposed = true;
            System.GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Subscribes an event handler for the next Call invocation. 
        /// </summary>
        /// <param name="callback">The callback to invoke on execution of the subscriber list.</param>
        /// <returns><b>true</b> if the callback was added to the subscriber list, otherwise <b>false</b>.</returns>
        public bool Subscribe(EventHandler callback)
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

            // Duplicates are checked across both lists. A handler already subscribed persistently
            // cannot also be subscribed once, and the reverse.
            if (_callbacks.Exists(entry => entry.Equals(callback)) ||
                _oneOffCallbacks.Exists(entry => entry.Equals(callback)))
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
        public bool SubscribeOnce(EventHandler callback)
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

            if (_callbacks.Exists(entry => entry.Equals(callback)) ||
                _oneOffCallbacks.Exists(entry => entry.Equals(callback)))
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
        public bool Unsubscribe(EventHandler callback)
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
                // The one-off list is searched only when nothing was removed from the persistent
                // list. A handler is only ever in one list, so this covers both.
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
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event argument.</param>
        /// <exception cref="ArgumentNullException">Thrown if no sender is specified.</exception>
        public void Call(object sender, EventArgs args)
        {
            if (_isDisposed)
            {
                throw new InvalidOperationException("Cannot execute Call on a disposed EventObserver.");
            }

            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }

            // one-off callback invocations
            for (var i = 0; i < _oneOffCallbacks.Count; i++)
            {
                // A handler that throws stops the loop before the Clear below, so the remaining
                // one-off handlers stay queued.
                _oneOffCallbacks[i](sender, args);
            }

            // One-off handlers run before persistent ones and are cleared before the persistent
            // loop. A one-off subscribed from inside a persistent handler waits for the next Call.
            _oneOffCallbacks.Clear();

            // subscriber callback invocations
            // The list is read live, so a handler added during this loop runs in the same Call and
            // one removed before its turn does not; none is skipped or run twice.
            var called = new List<EventHandler>();
            EventHandler next;
            while ((next = _callbacks.Find(entry => !called.Contains(entry))) != null)
            {
                called.Add(next);
                next(sender, args);
            }
        }

        #region PRIVATE

        private bool _isDisposed;

        protected readonly List<EventHandler> _callbacks = new List<EventHandler>();
        protected readonly List<EventHandler> _oneOffCallbacks = new List<EventHandler>();

        #endregion
    }
}
