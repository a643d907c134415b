namespace Teldelix.Combustion.Logging
{
        /// <summary>
        /// Defines the available logging levels in Combustion.
        /// </summary>
        public enum LogLevel
        {
                /// <summary>
                /// Represents a logging level that is informative in nature.
                /// </summary>
                Info,

                /// <summary>
                /// Represents a logging level that is a warning in nature but not an actual error.
                /// </summary>
                Warning,

                /// <summary>
                /// Represents a logging level that is an actual error.
                /// </summary>
                Error
        }
}
