using System;

namespace Teldelix.Combustion.Net
{
        /// <summary>
        /// Defines the different types of form fields that can be written to HTTP web form requests.
        /// </summary>
        public enum RequestFieldValueType
        {
                /// <summary>
                /// Identifies the field value is to be serialized as a number.
                /// </summary>
                Number,

                /// <summary>
                /// Identifies the field value is to be serialized as a boolean.
                /// </summary>
                Boolean,

                /// <summary>
                /// Identifies the field value is to be serialized as a string.
                /// </summary>
                String
        }
}
