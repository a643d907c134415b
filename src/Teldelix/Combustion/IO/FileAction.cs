using System;

namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// A class encapsulating some form of file operation
    /// </summary>
    public abstract class FileAction : IDisposable
    {
        // Flag to determine if this object has been disposed already.
        private bool _disposed;

        // The type of this action.
        private FileActionType _type;

        /// <summary>
        /// The file path targeted by this action.
        /// </summary>
        protected readonly string _fileName;

        /// <summary>
        /// The result of this operation.
        /// </summary>
        protected FileOperationResult _result;

        /// <summary>
        /// A callback for when this action has been completed.
        /// </summary>
        public event CompleteDelegate Completed;

        /// <summary>
        /// The file's absolute path.
        /// </summary>
        public string FileName {
            get {
                return _fileName;
            }
        }

        /// <summary>
        /// The type of action this is.
        /// </summary>
        internal FileActionType Type {
            get {
                return _type;
            }
        }

        /// <summary>
        /// Gets the result of this operation.
        /// </summary>
        public FileOperationResult Result {
            get {
                return _result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this object has been disposed of.
        /// </summary>
        /// <value><c>true</c> if is disposed; otherwise, <c>false</c>.</value>
        public bool IsDisposed {
            get {
                return _disposed;
            }
        }

        /// <summary>
        /// Marks this object for disposal.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose does nothing.
            if (_disposed)
            {
                return;
            }
            // Completed is cleared first, so nothing can be notified during or after disposal.
            Completed = null;
            OnDispose();
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The name is stored as given and is not checked, so each action decides how to treat null
        /// or empty values.
        /// </summary>
        public FileAction(string fileName, FileActionType type)
        {
            _fileName = fileName;
            _type = type;
        }

        public abstract void Execute();

        /// <summary>
        /// Called when the object is being disposed.
        /// A handler for allowing subclasses to execute pre-disposal clean-up routines.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Invokes the Completed event callback.
        /// </summary>
        protected void TriggerCompleted()
        {
            // Each action has to call this exactly once when it finishes. Otherwise the queue
            // stops at that action.
            if (Completed != null)
            {
                Completed(this);
            }
        }

        /// <summary>
        /// A delegate for when an operation has completed processing.
        /// </summary>
        /// <param name="action">
        /// The action that has completed processing.
        /// </param>
        public delegate void CompleteDelegate(FileAction action);
    }
}
