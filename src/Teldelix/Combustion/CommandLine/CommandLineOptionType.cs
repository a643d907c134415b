namespace Teldelix.Combustion.CommandLine
{
        /// <summary>
        /// Defines the different types of command line options that can be supported using the command line parser.
        /// </summary>
        public enum CommandLineOptionType
        {
                /// <summary>
                /// Defines an integer, value-based command line option.
                /// </summary>
                Integer,

                /// <summary>
                /// Defines a boolean, value-based command line option.
                /// </summary>
                Boolean,

                /// <summary>
                /// Defines a floating point, value-based command line option.
                /// </summary>
                Float,

                /// <summary>
                /// Defines a string, value-based command line option.
                /// </summary>
                String,

                /// <summary>
                /// Defines a supported file path command line option.
                /// </summary>
                File,

                /// <summary>
                /// Defines a supported directory path command line option.
                /// </summary>
                Directory,

                /// <summary>
                /// Defines a boolean flag that is either <c>true</c> or <c>false</c> based on its presence.
                /// </summary>
                Flag
        }
}
