using System;
using System.IO;
using UnityEngine;
using Teldelix.Combustion.Collections;

namespace Teldelix.Combustion.IO
{
    public static class FileService
    {
        /// <summary>
        /// All file operations in the app share this single queue, so they run one at a time in the
        /// order they were requested.
        /// </summary>
        private static readonly FileActionQueue _actionQueue;
        private static readonly EventObserverArg1<FileEventArgs> _observer;

        #region Constructor

        static FileService()
        {
            _actionQueue = new FileActionQueue();
            _observer = new EventObserverArg1<FileEventArgs>();
            _actionQueue.AllActionsCompleted += HandleAllActionsCompleted;
            _actionQueue.ActionCompleted += HandleActionCompleted;
        }

        #endregion
        #region Observation methods

        public static bool Subscribe(EventObserverArg1<FileEventArgs>.Handler listener)
        {
            return _observer.Subscribe(listener);
        }

        public static bool SubscribeOnce(EventObserverArg1<FileEventArgs>.Handler listener)
        {
            return _observer.SubscribeOnce(listener);
        }

        public static bool Unsubscribe(EventObserverArg1<FileEventArgs>.Handler listener)
        {
            return _observer.Unsubscribe(listener);
        }

        public static void UnsubscribeAll()
        {
            _observer.Clear();
        }

        #endregion
        #region File methods

        public static bool ReadFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // Empty names are rejected by returning false, and the result arrives later
                // through the observer.
                return false;
            }
            // The name is resolved to a full path only when the action runs, so the file has to
            // exist by then.
            ReadFileAction action = new ReadFileAction(fileName);
            _actionQueue.EnqueueAction(action);
            return true;
        }

        public static bool WriteToFile(string fileName, byte[] contents, FileLocation location)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            // The contents are copied when the action is created, so the caller may reuse the
            // buffer right away.
            WriteFileAction action = new WriteFileAction(fileName, contents, location);
            _actionQueue.EnqueueAction(action);
            return true;
        }

        public static bool DeleteFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            // The path is resolved now and not when the delete runs, so a file written by a write
            // that is still queued counts as missing and this returns false.
            string fullPath = GetFullPath(fileName);
            if (string.IsNullOrEmpty(fullPath))
            {
                return false;
            }
            _actionQueue.EnqueueAction(new DeleteFileAction(fullPath));
            return true;
        }

        public static bool DeleteFile(string fileName, FileLocation location)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // This overload throws on an empty name, while the one above returns false.
                throw new ArgumentNullException("fileName");
            }
            string directory = null;
            switch (location)
            {
                case FileLocation.Temporary:
                    directory = Application.temporaryCachePath;
                    break;
                case FileLocation.Permanent:
                    directory = Application.persistentDataPath;
                    break;
                default:
                    // Any location other than Temporary or Permanent is refused.
                    return false;
            }
            // No existence check is made here. A missing file is reported as FileNotFound in the
            // event.
            string fullPath = Path.Combine(directory, fileName);
            _actionQueue.EnqueueAction(new DeleteFileAction(fullPath));
            return true;
        }

        /// <summary>
        /// Gets the full path for a file to be accessed that was just written to.
        /// </summary>
        /// <returns>The full path.</returns>
        /// <param name="fileName">File name.</param>
        public static string GetFullPath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            // The temporary cache is checked first, so a file that exists in both places resolves
            // to the temporary copy.
            string tempPath = Path.Combine(Application.temporaryCachePath, fileName);
            if (File.Exists(tempPath))
            {
                return tempPath;
            }
            string persisPath = Path.Combine(Application.persistentDataPath, fileName);
            if (File.Exists(persisPath))
            {
                return persisPath;
            }
            // Null means the file is not in either location.
            return null;
        }

        #endregion
        #region Handlers

        /// <summary>
        /// Adapts a generic FileAction to a FileActionEventArgs event and dispatches it.
        /// </summary>
        /// <param name="action">The action that has completed</param>
        private static void HandleActionCompleted(FileAction action)
        {
            FileEventArgs args = null;

            switch (action.Type)
            {
                case FileActionType.Read:
                    args = new ReadFileEventArgs(action.FileName, action.Result, (action as ReadFileAction).Contents);
                    break;
                case FileActionType.Write:
                    // The size reported is the number of bytes in the request, not a size measured
                    // on disk.
                    args = new WriteFileEventArgs(action.FileName, action.Result, (ulong)(action as WriteFileAction).ContentLength);
                    break;
                case FileActionType.Delete:
                    args = new DeleteFileEventArgs(action.FileName, action.Result);
                    break;
                default:
                    break;
            }

            if (args != null)
            {
                _observer.Call(args);
            }

            // The queue also disposes this action after its listeners run, and the second Dispose
            // does nothing.
            action.Dispose();
        }

        private static void HandleAllActionsCompleted()
        {
        }

        #endregion
    }
}
