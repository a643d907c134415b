using System.IO;
using System;
using UnityEngine;

namespace Teldelix.Combustion.IO
{
    /// <summary>
    /// A file action dedicated to writing a file to the device.
    /// </summary>
    sealed class WriteFileAction : FileAction
    {
        // Flag to determine where the data needs to be written to.
        private FileLocation _location;

        // The raw data to write to a file.
        private byte[] _contents;

        public WriteFileAction(string fileName, byte[] contents, FileLocation location) : base(fileName, FileActionType.Write)
        {
            _location = location;
            if (contents == null)
            {
                // Null contents become an empty file rather than an error.
                _contents = new byte[0];
            }
            else
            {
                // The data is copied so that later changes by the caller cannot change what is
                // written.
                _contents = new byte[contents.Length];
                Array.Copy(contents, _contents, contents.Length);
            }
        }

        /// <summary>
        /// The total number of bytes to be written.
        /// </summary>
        public long ContentLength {
            get {
                if (_contents == null)
                {
                    return 0;
                }
                return _contents.LongLength;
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
                // First, we have to write to the temporary cache so that we have a fighting chance of creating the file.
                // We'll move it into the permanent area once we're done if the flag is set.
                FileInfo finfo = new FileInfo(Path.Combine(Application.temporaryCachePath, _fileName));

                try
                {
                    // Create the directory if it doesn't exist
                    if (!finfo.Directory.Exists)
                    {
                        finfo.Directory.Create();
                    }

                    // Write the file to disk
                    using (FileStream fs = finfo.Open(FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(_contents, 0, _contents.Length);
                    }

                    // See if the target file already exists and clean up folders if they don't
                    string fullFileName = finfo.FullName;
                    if (_location == FileLocation.Permanent)
                    {
                        // The name is combined with the permanent folder again, so a file that is
                        // also in the temporary cache is replaced only there.
                        fullFileName = Path.Combine(Application.persistentDataPath, _fileName);

                        // Check to see if the file exists.  If so, delete it.
                        FileInfo destFileInfo = new FileInfo(fullFileName);
                        if (destFileInfo.Exists)
                        {
                            // MoveTo throws if the target exists, so the old copy is deleted
                            // first.
                            destFileInfo.Delete();
                        }
                        else if (!destFileInfo.Directory.Exists)
                        {
                            destFileInfo.Directory.Create();
                        }

                        // Move the new file into the permanent folder - this clears it out of the temporary cache.
                        finfo.MoveTo(fullFileName);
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
            // Completion is raised even when the write failed, so the queue always moves on.
            TriggerCompleted();
        }
    }
}
