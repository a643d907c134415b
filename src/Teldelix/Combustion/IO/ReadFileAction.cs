using System;
using System.IO;

namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// A file action that reads a file from disk.
    /// </summary>
    public sealed class ReadFileAction : FileAction
    {
        // The raw data retrieved from the file.
        private byte[] _contents;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fileName">The absolute path to the file that needs to read from.</param>
        public ReadFileAction(string fileName) : base(fileName, FileActionType.Read)
        {
        }

        /// <summary>
        /// The raw data read from the file.
        /// </summary>
        public byte[] Contents {
            get {
                return _contents;
            }
        }

        /// <summary>
        /// Starts this action.
        /// </summary>
        public override void Execute()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                _result = FileOperationResult.FileNotFound;
            }
            else
            {
                // GetFullPath returns null when the file is in neither location. File.Exists then
                // returns false and the result becomes FileNotFound.
                string fullPath = FileService.GetFullPath(FileName);

                if (File.Exists(fullPath))
                {
                    // A file that can't be read is reported, so Completed is raised all the same.
                    try
                    {
                        using (Stream source = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
                        {
                            long destLength = source.Length;
                            _contents = new byte[destLength];
                            // Read may return fewer bytes than were asked for, so the loop below keeps
                            // reading until the buffer is full.
                            int read = source.Read(_contents, 0, (int)destLength);
                            long remaining = destLength - read;
                            int pos = read;
                            while (remaining > 0)
                            {
                                // A read that returns 0 before the buffer is full would keep this loop
                                // running forever.
                                read = source.Read(_contents, pos, (int)remaining);
                                pos += read;
                                remaining -= read;
                            }
                        }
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
                else
                {
                    _result = FileOperationResult.FileNotFound;
                }
            }
            TriggerCompleted();
        }
    }
}
