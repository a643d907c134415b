using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Combustion.Collections
{
    /// <summary>
    /// Lazily keeps one EventObserver per key. Subscribing to an unknown key creates its observer,
    /// and Call on an unknown key does nothing.
    /// </summary>
    public class MultiEventObserver<TKey> : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this event observer is disposed. If true, this object is considered unusable.
        /// </summary>
        /// <value><b>true</b> if the object is disposed; otherwise, <b>false</b>.</value>
        public bool IsDisposed
        {
            get { return _disposed; }
        }

        /// <summary>
        /// Releases all resources associated with the MultiEventObserver.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            Clear();
            OnDispose();

            _disposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Calls the EventObserver object at the given key.
        /// </summary>
        /// <param name="eventId">The key represented by an event observer.</param>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event arguments.</param>
        /// <exception cref="ArgumentNullException">Issued if no sender is specified.</exception>
        public void Call(TKey eventId, object sender, EventArgs args)
        {
            if (_disposed)
            {
                throw new InvalidOperationException(
                    "Cannot issue an event Call to a disposed MultiEventObserver.");
            }

            if (sender == null)
            {
                throw new ArgumentNullException("sender");
            }

            EventObserver eventObserver = null;
            // With no subscriber under eventId, the call is silently skipped.
            if (_eventListeners.TryGetValue(eventId, out eventObserver))
            {
                eventObserver.Call(sender, args);
            }
        }

        /// <summary>
        /// Subscribes an event handler for the key.
        /// </summary>
        /// <param name="eventId">The key of the event.</param>
        /// <param name="listener">The event handler to invoke on execution of the subscriber list.</param>
        /// <exception cref="InvalidOperationException">Thrown if subscribing to a disposed instance.</exception>
        /// <exception cref="ArgumentNullException">Thrown if the listener parameter is not specified.</exception>
        /// <returns><b>true</b> if the event subscription was added, <b>false</b> otherwise.</returns>
        public bool Subscribe(TKey eventId, EventHandler listener)
        {
            if (_disposed)
            {
                throw new InvalidOperationException(
                    "Cannot subscribe to a disposed MultiEventObserver.");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            EventObserver eventObserver = null;
            if (!_eventListeners.TryGetValue(eventId, out eventObserver))
            {
                // Observers are created on first subscribe and are not removed when they become
                // empty, so Clear(eventId) leaves the key in place.
                eventObserver = new EventObserver();
                _eventListeners.Add(eventId, eventObserver);
            }

            return eventObserver.Subscribe(listener);
        }

        /// <summary>
        /// Subscribes an event handler to the next Call invocation, then it is automatically unsubscribed.
        /// </summary>
        /// <param name="eventId">The key of the event.</param>
        /// <param name="listener">The event handler to invoke on execution of the subscriber list.</param>
        /// <returns><b>true</b> if the event subscription was added, <b>false</b> otherwise.</returns>
        /// <exception cref="InvalidOperationException">Thrown if subscribing to a disposed instance.</exception>
        /// <exception cref="ArgumentNullException">Thrown if the listener parameter is not specified.</exception>
        public bool SubscribeOnce(TKey eventId, EventHandler listener)
        {
            if (_disposed)
            {
                throw new InvalidOperationException(
                    "Cannot subscribe to a disposed MultiEventObserver.");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            EventObserver eventObserver = null;
            if (!_eventListeners.TryGetValue(eventId, out eventObserver))
            {
                eventObserver = new EventObserver();
                _eventListeners.Add(eventId, eventObserver);
            }

            return eventObserver.SubscribeOnce(listener);
        }

        /// <summary>
        /// Unsubscribes an event handler within the subscriber list.
        /// </summary>
        /// <param name="eventId">The key to subscribe the event handler.</param>
        /// <param name="listener">The event handler to remove from the subscriber list.</param>
        /// <exception cref="ArgumentNullException">Thrown if no listener is specified.</exception>
        /// <returns><b>true</b> if the event handler was unsubscribed, otherwise <b>false</b>.</returns>
        public bool Unsubscribe(TKey eventId, EventHandler listener)
        {
            // Unlike Subscribe, there is no disposed check. After Dispose the map is empty, so
            // this returns false.
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            EventObserver eventObserver = null;
            if (_eventListeners.TryGetValue(eventId, out eventObserver))
            {
                return eventObserver.Unsubscribe(listener);
            }

            return false;
        }

        /// <summary>
        /// Clears the subscriber list for an event ID.
        /// </summary>
        /// <param name="eventId">The ID associated to the event observer.</param>
        /// <returns><b>true</b> if the observer is found and the users list cleared, otherwise <b>false</b>.</returns>
        public bool Clear(TKey eventId)
        {
            if (_disposed)
            {
                return false;
            }

            EventObserver eventObserver = null;
            if (_eventListeners.TryGetValue(eventId, out eventObserver))
            {
                // Only the subscribers are cleared. The observer stays registered and can be
                // reused.
                eventObserver.Clear();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the entire subscriber list.
        /// </summary>
        public void Clear()
        {
            foreach (var observer in _eventListeners.Values)
            {
                // Each observer is disposed, not just cleared, before the map is emptied, so
                // references held elsewhere become unusable. This public overload also does this
                // when the instance is not being disposed.
                observer.Dispose();
            }

            _eventListeners.Clear();
        }

        #region PRIVATE

        private bool _disposed;
        private readonly IDictionary<TKey, EventObserver> _eventListeners = new Dictionary<TKey, EventObserver>();

        #endregion
    }
}
