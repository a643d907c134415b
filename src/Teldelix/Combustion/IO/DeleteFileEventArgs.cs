namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// An object that contains information about a delete file event.
    /// </summary>
    public class DeleteFileEventArgs : FileEventArgs
    {
        /// <summary>
        /// Delete events carry only the path and the result.
        /// </summary>
        public DeleteFileEventArgs(string fileName, FileOperationResult result)
            : base(fileName, result, FileActionType.Delete)
        {
        }
    }
}
