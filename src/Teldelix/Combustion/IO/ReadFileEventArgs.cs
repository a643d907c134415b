namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// An object that contains information about a read file event.
    /// </summary>
    public class ReadFileEventArgs : FileEventArgs
    {
        private readonly byte[] _contents;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">The absolute path ot the file the data was read from.</param>
        /// <param name="result">The result of the action.</param>
        /// <param name="contents">The raw data that was retrieved from the file.</param>
        public ReadFileEventArgs(string fileName, FileOperationResult result, byte[] contents)
            : base(fileName, result, FileActionType.Read)
        {
            // The array is not copied, so subscribers share one buffer and any change one makes is
            // seen by the others.
            _contents = contents;
        }

        /// <summary>
        /// The raw data retrieved from the file.
        /// </summary>
        public byte[] Contents {
            get {
                // This is null when the read did not succeed.
                return _contents;
            }
        }
    }
}
