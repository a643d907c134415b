namespace Teldelix.Combustion.Net
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Dispatches a request for a file within the 'Resources' folder returning a 'Texture2D'. The route must point to a sub folder and filename
    /// within the Resources folder represented in standard Unix syntax.
    /// </summary>
    public sealed class LocalTexture2DDispatcher : System.IDisposable, IRESTDispatcher
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalTexture2DDispatcher"/> class.
        /// </summary>
        public LocalTexture2DDispatcher()
        {
        }

        /// <summary>
        /// Fires when the dispatch has been completed.
        /// </summary>
        public event Action<IRESTDispatcher> Completed;

        /// <summary>
        /// Gets or sets the request.
        /// </summary>
        public RESTRequest Request { get; set; }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public RESTResponse Response { get; set; }

        /// <summary>
        /// Gets or sets the callback.
        /// </summary>
        public RESTService.ServiceCallDelegate Callback { get; set; }

        /// <summary>
        /// Gets or sets the progress callback.
        /// </summary>
        public RESTService.ServiceCallProgressDelegate ProgressCallback { get; set; }

        /// <summary>
        /// Disposes any acquired resources.
        /// </summary>
        public void Dispose()
        {
            Completed = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sends the request, dispatching the <see cref="Completed"/> event when finished. An error response will occur if the content is not a valid Texture2D, in which case
        /// you should consider using <see cref="LocalBytesDispatcher"/> instead.
        /// </summary>
        /// <param name="baseUri">Base Uri.</param>
        public void SendRequest(Uri baseUri)
        {
            // Loading happens synchronously; the route is read as a Resources path and baseUri is
            // ignored.
            Texture2D texture = Resources.Load(Request.Route, typeof(Texture2D)) as Texture2D;
            if (texture == null)
            {
                Response = new RESTResponse { ErrorMessage = "Could not load Texture2D from Resources path: " + Request.Route };
            }
            else
            {
                Response = new RESTResponse(texture, new Dictionary<string, string>());
            }
            
            if (ProgressCallback != null)
            {
                // A single progress value of 1.0 is sent, since the load is already complete.
                ProgressCallback(Request, 1.0f);
            }

            if (Completed != null)
            {
                Completed(this);
            }
        }
    }
}
