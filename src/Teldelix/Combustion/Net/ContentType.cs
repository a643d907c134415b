using System;

namespace Teldelix.Combustion.Net
{
        /// <summary>
        /// Defines the various, accepted content-types for web requests that can be formed using Combustion. 
        /// </summary>
        public enum ContentType
        {
                /// <summary>
                /// Indicates the content encoding for web form-based requests in the form of key/value pairs. 
                /// The content consists of a string of URL-encoded pairs of request parameters: { key = value }
                /// </summary>
                QueryString,

                /// <summary>
                /// Indicates the content encoding for web form-based requests in the form of key/value pairs. 
                /// The content consists of a string of URL-encoded pairs of request parameters: { key = value }
                /// </summary>
                FormUrlEncoded,

                /// <summary>
                /// Indicates the content encoding for web form-based requests, as written by HTML/XHTML forms, supporting key/value pairs.
                /// </summary>
                MultipartFormData,

                /// <summary>
                /// Indicates the content type must be image/png. If set, the request will be serialized as raw image bytes.
                /// </summary>
                ImagePng,

                /// <summary>
                /// Indicates the content type must be image/jpeg. If set, the request will be serialized as raw image bytes.
                /// </summary>
                ImageJpg,

                /// <summary>
                /// Indicates the content type must be application/json. If set, the request will be serialized using the JSON format.
                /// </summary>
                ApplicationJson,

                /// <summary>
                /// Indicates the content type must be application/xml. If set, the request will be serialized using the XML format.
                /// </summary>
                ApplicationXml
        }

        /// <summary>
        /// Defines the defaults and identifiers for content types to be included in when using HTTP services.
        /// </summary>
        static class Headers
        {
                /// <summary>
                /// The name of the header used to override HTTP methods in environments that are restricted to only a few different
                /// types of request methods. This is typically a work-around in the face of authors not fully understanding the difference
                /// between POST and PUT since they are not also simply GET requests.
                /// </summary>
                public const string X_HTTP_METHOD_OVERRIDE = "X-HTTP-Method-Override";

                /// <summary>
                /// The value identifying the content type contained in a request or response.
                /// </summary>
                public const string CONTENT_TYPE = "Content-Type";

                /// <summary>
                /// The size of the content contained in a request or response.
                /// </summary>
                public const string CONTENT_LENGTH = "Content-Length";

                /// <summary>
                /// The value identifying the accepted content types in responses.
                /// </summary>
                public const string ACCEPT_TYPE = "Accept";
        }
}
