namespace Teldelix.Combustion.IO
{
        /// <summary>
        /// Defines the persistence of the given file location's data.
        /// </summary>
        public enum FileLocation
        {
                /// <summary>
                /// The data stored at the given path will only be retained until the next system restart may clear, modify or remove the data.
                /// </summary>
                Temporary,

                /// <summary>
                /// The data stored at the given path is not subject to manipulation by the garbage collector.
                /// </summary>
                Permanent
        }

        /// <summary>
        /// Defines all of the acceptable result codes used when reading, writing or otherwise manipulating the contents of a file.
        /// </summary>
        public enum FileOperationResult
        {
                /// <summary>
                /// The requested operation was successful and the requested file was written, accessed or deleted as requested.
                /// </summary>
                Success,

                /// <summary>
                /// The requested file could not be found at the given path or location.
                /// </summary>
                FileNotFound,

                /// <summary>
                /// The file at the specified path could not be accessed due to permissions.
                /// </summary>
                PermissionsDenied,

                /// <summary>
                /// The file was located and opened successfully but no content was found within the file.
                /// </summary>
                NoContent
        }
}
