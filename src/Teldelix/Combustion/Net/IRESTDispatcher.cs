using System;

namespace Teldelix.Combustion.Net
{
        /// <summary>
        /// Defines a container used to track information pertaining to an active request to a Combustion web resource.
        /// </summary>
        public interface IRESTDispatcher : IDisposable
        {
                /// <summary>
                /// Indicates that the current request has been completed and is no longer considered to be dormant.
                /// </summary>
                event Action<IRESTDispatcher> Completed;

                /// <summary>
                /// Gets the request details for this instance.
                /// </summary>
                RESTRequest Request { get; set; }

                /// <summary>
                /// Gets the response associated with this web call instance.
                /// </summary>
                RESTResponse Response { get; set; }

                /// <summary>
                /// Gets the service callback associated with this method call.
                /// </summary>
                RESTService.ServiceCallDelegate Callback { get; set; }

                /// <summary>
                /// Gets the progress handler callback associated with this service call.
                /// </summary>
                RESTService.ServiceCallProgressDelegate ProgressCallback { get; set; }

                /// <summary>
                /// Sends a request to the Web service using the <see cref="Request"/> instance stored in this container.
                /// </summary>
                /// <param name="baseUri">The base URI of the service as derived from a client implementer (or is derived from a RESTMethod class implementation.</param>
                void SendRequest(Uri baseUri);
        }
}
