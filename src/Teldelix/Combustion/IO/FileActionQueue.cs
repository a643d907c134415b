using System;
using System.Collections.Generic;
using System.Threading;

namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// A class that can be used to queue up <see cref="FileAction">FileActions</see> 
    /// and process them in the order they are received.  This object is thread safe.
    /// </summary>
    public sealed class FileActionQueue : IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// The head of the list is the action that is currently running, and it is removed only
        /// when it completes.
        /// </summary>
        private List<FileAction> _queue = new List<FileAction>(8);
        /// <summary>
        /// Mutex is reentrant for the thread that owns it, which lets a synchronous action complete
        /// back into this class while the mutex is still held.
        /// </summary>
        private Mutex _mutex = new Mutex();

        /// <summary>
        /// A callback for when an individual action has completed.
        /// </summary>
        public event Action<FileAction> ActionCompleted;

        /// <summary>
        /// A callback for when the queue is empty and all actions have been completed.
        /// </summary>
        public event Action AllActionsCompleted;

        /// <summary>
        /// The total number of file action inside the queue.
        /// </summary>
        public int Count {
            get {
                int returnValue = 0;
                _mutex.WaitOne();
                returnValue = _queue.Count;
                _mutex.ReleaseMutex();
                return returnValue;
            }
        }

        /// <summary>
        /// Appends a file action to the end of the file queue.
        /// </summary>
        /// <param name="action">The action to add.</param>
        public void EnqueueAction(FileAction action)
        {
            _mutex.WaitOne();
            // Once the queue has been disposed, new actions are dropped without any notice.
            if (!_disposed)
            {
                _queue.Add(action);
                // Processing starts only when the queue goes from empty to one. Otherwise the
                // action waits for the current one to finish.
                if (_queue.Count == 1)
                {
                    try
                    {
                        ProcessNextAction();
                    }
                    catch
                    {
                        _mutex.ReleaseMutex();
                        throw;
                    }
                }
            }
            _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Marks this queue for disposal.
        /// </summary>
        public void Dispose()
        {
            _mutex.WaitOne();
            if (!_disposed)
            {
                for (int i = 0; i < _queue.Count; ++i)
                {
                    // Queued actions are disposed without running and without raising completion
                    // events.
                    _queue[i].Dispose();
                }
                _queue.Clear();
                _disposed = true;
                GC.SuppressFinalize(this);
            }
            _mutex.ReleaseMutex();
        }

        private void ProcessNextAction()
        {
            _mutex.WaitOne();
            if (_queue.Count == 0)
            {
                if (AllActionsCompleted != null)
                {
                    // This event is raised while the mutex is held.
                    AllActionsCompleted();
                }
            }
            else
            {
                FileAction action = _queue[0];
                action.Completed += HandleActionCompleted;
                // Execute runs under the mutex and on the caller's thread, so a slow action blocks
                // EnqueueAction and Count on every other thread.
                try
                {
                    action.Execute();
                }
                catch
                {
                    _mutex.ReleaseMutex();
                    throw;
                }
            }
            _mutex.ReleaseMutex();
        }

        private void HandleActionCompleted(FileAction action)
        {
            _mutex.WaitOne();
            // The head is removed before the listeners are notified, so Count inside
            // ActionCompleted no longer includes this action.
            _queue.RemoveAt(0);
            // When the queue became empty, the next EnqueueAction starts its own action.
            bool hasNext = _queue.Count > 0;
            _mutex.ReleaseMutex();
            action.Completed -= HandleActionCompleted;
            if (ActionCompleted != null)
            {
                ActionCompleted(action);
            }
            // The action is disposed after the listeners have run, so they must not keep it for
            // later use.
            action.Dispose();
            // This starts the next action, or raises AllActionsCompleted when the queue is empty.
            _mutex.WaitOne();
            try
            {
                if (hasNext || _queue.Count == 0)
                {
                    ProcessNextAction();
                }
            }
            catch
            {
                _mutex.ReleaseMutex();
                throw;
            }
            _mutex.ReleaseMutex();
        }
    }
}
