namespace Teldelix.Combustion.Net
{
        /// <summary>
        /// Defines an interface implemented by a class that can supply raw binary data for an HTTP web request.
        /// </summary>
        public interface IRequestBinaryData
        {
                /// <summary>
                /// Gets the content-type of the binary data.
                /// </summary>
                string ContentType { get; }

                /// <summary>
                /// Produces a byte array representation of binary data to be sent to a remote host or service.
                /// </summary>
                byte[] ToByteArray();
        }

        /// <summary>
        /// Defines a type of <see cref="RESTRequest"/> which implements OAuth header suppport. The instance of OAuth
        /// can be used to assign header values to the request's HTTP headers when making calls to a remote service.
        /// </summary>
        public interface IOAuthRequest
        {
                /// <summary>
                /// Under OAuth 1.0, the consumer pair identifies the application and the token pair
                /// identifies the authorised user. All four are settable after construction.
                /// </summary>
                string ConsumerKey { get; set; }
                string ConsumerSecret { get; set; }
                string TokenKey { get; set; }
                string TokenSecret { get; set; }
        }
}
