namespace Teldelix.Combustion.Net
{
        /// <summary>
        /// Defines a set of constants that can be used when making web requests as the response or accepted content-types.
        /// The following values are defined here: http://www.freeformatter.com/mime-types-list.html
        /// </summary>
        static class MimeTypes
        {
                /// <summary>
                /// The quotes around UTF-8 are part of the value. A charset parameter may be quoted
                /// or unquoted.
                /// </summary>
                public const string UTF8_TEXT = "text/plain; charset=\"UTF-8\"";
                public const string X_WWW_FORM_URLENCODED = "application/x-www-form-urlencoded";
                /// <summary>
                /// A multipart Content-Type also needs a boundary parameter appended before it is
                /// sent.
                /// </summary>
                public const string MULTIPART_FORM_DATA = "multipart/form-data";
                public const string APPLICATION_JSON = "application/json";
                public const string APPLICATION_XML = "application/xml";
                public const string IMAGE_JPEG = "image/jpeg";
                public const string IMAGE_PNG = "image/png";
        }
}
