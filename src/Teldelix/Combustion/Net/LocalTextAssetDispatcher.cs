namespace Teldelix.Combustion.Net
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Dispatches a request for a file within the Resources folder returning a 'TextAsset'. The route must point to a sub folder and filename
    /// within the Resources folder represented in standard Unix syntax.
    /// </summary>
    public sealed class LocalTextAssetDispatcher : System.IDisposable, IRESTDispatcher
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalTextAssetDispatcher"/> class.
        /// </summary>
        public LocalTextAssetDispatcher()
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
        /// Sends the request, dispatching the <see cref="Completed"/> event when finished. An error response will occur if the content is not text-based.
        /// Consider using <see cref="LocalBytesDispatcher"/> instead.
        /// </summary>
        /// <param name="baseUri">Base Uri.</param>
        public void SendRequest(Uri baseUri)
        {
            // The whole load runs synchronously; baseUri is not used and Route names a Resources
            // asset.
            TextAsset textAsset = Resources.Load(Request.Route, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
            {
                Response = new RESTResponse { ErrorMessage = "Could not load TextAsset from Resources path: " + Request.Route };
            }
            else
            {
                Response = new RESTResponse(textAsset.text, new Dictionary<string, string>());
                // The text is read before unloading, so the response keeps it after the asset is
                // released.
                Resources.UnloadAsset(textAsset);
            }

            if (ProgressCallback != null)
            {
                // The progress callback gets a single 1.0 because nothing is left pending.
                ProgressCallback(Request, 1.0f);
            }

            if (Completed != null)
            {
                Completed(this);
            }
        }
    }
}
