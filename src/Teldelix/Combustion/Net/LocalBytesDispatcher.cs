namespace Teldelix.Combustion.Net
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Dispatches a request for a file within the 'Resources' folder returning the raw bytes it contains.
    /// The route must point to a sub folder and filename within the 'Resources' folder represented in standard Unix syntax.
    /// </summary>
    public sealed class LocalBytesDispatcher : System.IDisposable, IRESTDispatcher
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalBytesDispatcher"/> class.
        /// </summary>
        public LocalBytesDispatcher()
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
            // There is no finalizer here, so this call has no effect beyond what the language
            // gives.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sends the request, dispatching the <see cref="Completed"/> event when finished.
        /// </summary>
        /// <param name="baseUri">Base Uri.</param>
        public void SendRequest(Uri baseUri)
        {
            // The request completes synchronously inside SendRequest; baseUri is ignored and the
            // route is a Resources path.
            TextAsset textAsset = Resources.Load(Request.Route, typeof (TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Response = new RESTResponse { ErrorMessage = "Could not load binary data from Resources path: " + Request.Route };
            }
            else
            {
                Response = new RESTResponse(textAsset.bytes, new Dictionary<string, string>());
                // The bytes were already copied into the response, so the asset can be unloaded at
                // once.
                Resources.UnloadAsset(textAsset);
            }
            
            if (ProgressCallback != null)
            {
                // Progress is reported once as 1.0 since loading finishes in one step.
                ProgressCallback(Request, 1.0f);
            }

            if (Completed != null)
            {
                Completed(this);
            }
        }
    }
}
