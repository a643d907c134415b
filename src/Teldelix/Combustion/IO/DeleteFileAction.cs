using System;
using System.IO;

namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// A file processing action dedicated to removing a specified file from the storage system.
    /// </summary>
    public sealed class DeleteFileAction : FileAction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">The absolute path to the target file on the client's device.</param>
        public DeleteFileAction(string fileName) : base(fileName, FileActionType.Delete)
        {
        }

        /// <summary>
        /// Starts this action.
        /// </summary>
        public override void Execute()
        {
            // The path is used exactly as given, because FileService resolves it to a full path
            // before this action is created.
            if (!File.Exists(_fileName))
            {
                _result = FileOperationResult.FileNotFound;
            }
            else
            {
                // A file that can't be deleted is reported, so Completed is raised all the same.
                try
                {
                    File.Delete(_fileName);
                    _result = FileOperationResult.Success;
                }
                catch (IOException)
                {
                    _result = FileOperationResult.PermissionsDenied;
                }
                catch (UnauthorizedAccessException)
                {
                    _result = FileOperationResult.PermissionsDenied;
                }
            }
            TriggerCompleted();
        }
    }
}
