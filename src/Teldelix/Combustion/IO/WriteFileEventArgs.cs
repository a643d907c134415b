namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// An object that contains information about a write file event.
    /// </summary>
    public class WriteFileEventArgs : FileEventArgs
    {
        /// <summary>
        /// This holds the number of bytes requested for the write, and it is set even when the
        /// write failed.
        /// </summary>
        private ulong _fileSize;

        public WriteFileEventArgs(string fileName, FileOperationResult result, ulong fileSize)
            : base(fileName, result, FileActionType.Write)
        {
            _fileSize = fileSize;
        }

        /// <summary>
        /// The size of the file written to disk.
        /// </summary>
        public ulong FileSize {
            get {
                return _fileSize;
            }
        }
    }
}
