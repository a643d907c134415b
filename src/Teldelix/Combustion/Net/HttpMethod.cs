namespace Teldelix.Combustion.Net
{
        /// <summary>
        /// Defines the different types of HTTP methods that can be used when transmitting request data using the 
        /// Hypertext Transfer Protocol (HTTP).
        /// </summary>
        public enum HttpMethod
        {
                /// <summary>
                /// Indicates the HTTP GET method (e.g. GET http://api.example.com/resource/controller).
                /// This is the typical HTTP method for reading information from a remote server.
                /// </summary>
                Get,

                /// <summary>
                /// Indicates the HTTP POST method (e.g. POST http://api.example.com/resource/controller).
                /// This is the typical HTTP method used for creating new data on a remote HTTP host server.
                /// </summary>
                Post,

                /// <summary>
                /// Indicates the HTTP PUT method (e.g. PUT http://api.example.com/resource/controller).
                /// This is the typical HTTP method used for updating data on a remote HTTP host server.
                /// </summary>
                Put,

                /// <summary>
                /// Indicates the HTTP DELETE method (e.g. DELETE http://api.example.com/resource/controller).
                /// DELETE is typically used to remove information from a remote host server.
                /// </summary>
                Delete,

                /// <summary>
                /// Indicates that the request should automatically determine its method according to the following rule-set:
                /// -> If the request has any form-data associated with it, the method will be set to <see cref="Post"/>.
                /// -> If the request has no form-data but has binary request data, the method will be set to <see cref="Put"/>.
                /// -> If the request has no binary or form-data, the method will be set to <see cref="Get"/>.
                /// </summary>
                Inferred
        }

        /// <summary>
        /// These are the method strings for Get, Post, Put and Delete. Inferred has no string here,
        /// so it must first be resolved to Post, Put or Get by the rules above. For example, a
        /// request with form-data becomes "POST". The values stay upper case because HTTP method
        /// tokens are case-sensitive. With no access modifier, this class is internal to the
        /// assembly.
        /// </summary>
        static class Methods
        {
                /// <summary>
                /// Indicates the HTTP method as "GET"...
                /// </summary>
                public const string GET = "GET";

                /// <summary>
                /// Indicates the HTTP method as "POST"...
                /// </summary>
                public const string POST = "POST";

                /// <summary>
                /// Indicates the HTTP method as "PUT"...
                /// </summary>
                public const string PUT = "PUT";

                /// <summary>
                /// Indicates the HTTP method as "DELETE"...
                /// </summary>
                public const string DELETE = "DELETE";
        }
}
