namespace Teldelix.Combustion.IO
{
        /// <summary>
        /// Defines the different types of file operations that are supported.
        /// </summary>
        public enum FileActionType
        {
                /// <summary>
                /// Defines a file read operation.
                /// </summary>
                Read,

                /// <summary>
                /// Defines a file write operation.
                /// </summary>
                Write,

                /// <summary>
                /// Defines a file delete operation.
                /// </summary>
                Delete
        }
}
