using System;

namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// This is the base for all file events. ActionType tells a subscriber which subclass to cast
    /// to.
    /// </summary>
    public abstract class FileEventArgs : EventArgs
    {
        private string _fileName;
        private FileOperationResult _result;
        private FileActionType _actionType;

        /// <summary>
        /// The file name is whatever the action held, which may be relative for read and write
        /// actions.
        /// </summary>
        public FileEventArgs(string fileName, FileOperationResult result, FileActionType actionType)
        {
            _fileName = fileName;
            _result = result;
            _actionType = actionType;
        }

        /// <summary>
        /// The absolute path of the file this request was called for.
        /// </summary>
        public string FileName {
            get {
                return _fileName;
            }
        }

        /// <summary>
        /// The result of the request.
        /// </summary>
        public FileOperationResult Result {
            get {
                return _result;
            }
        }

        /// <summary>
        /// The type of request generated this event.
        /// </summary>
        public FileActionType ActionType {
            get {
                return _actionType;
            }
        }
    }
}
