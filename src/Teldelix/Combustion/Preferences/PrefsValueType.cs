namespace Teldelix.Combustion.Preferences
{
        /// <summary>
        /// Defines the possible types of setting that can be saved with the <see cref="Prefs"/> helper class.
        /// </summary>
        public enum PrefsValueType
        {
                /// <summary>
                /// Indicates that the preference setting type is invalid or unknown.
                /// </summary>
                None = -1,

                /// <summary>
                /// Indicates that the preference setting type is an integer.
                /// </summary>
                Integer,

                /// <summary>
                /// Indicates that the preference setting type is a string.
                /// </summary>
                String,

                /// <summary>
                /// Indicates that the setting is a boolean flag.
                /// </summary>
                Boolean,

                /// <summary>
                /// Indicates that the preference setting type is a floating point value.
                /// </summary>
                Float,
        }
}
