namespace Teldelix.Combustion.Net.Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Teldelix.Combustion.Utilities;
    using UnityEngine;

    /// <summary>
    /// The RESTDispatcher class is used to dispatch a request to a remote HTTP application API.
    /// </summary>
    internal sealed class RESTDispatcher : IDisposable, IRESTDispatcher
    {
        #region Fields

        /// <summary>
        /// Fires when the dispatched request has completed.
        /// </summary>
        public event Action<IRESTDispatcher> Completed;

        /// <summary>
        /// Backing field for the "Request" property.
        /// </summary>
        private RESTRequest _request;

        /// <summary>
        /// Backing field for the "Response" property.
        /// </summary>
        private RESTResponse _response;

        /// <summary>
        /// The service Callback handler.
        /// </summary>
        private RESTService.ServiceCallDelegate _callback;

        /// <summary>
        /// Callback handler notified of service call's progress.
        /// </summary>
        private RESTService.ServiceCallProgressDelegate _progressCallback;

        /// <summary>
        /// Backing field for the coroutine monitoring the current service call.
        /// </summary>
        private IEnumerator _requestEnumerator;

        /// <summary>
        /// The WWW object representing the request.
        /// </summary>
        private WWW _wwwRequest;

        /// <summary>
        /// Float value representing the progress of requests.
        /// </summary>
        private float _progress;

        #endregion // Fields


        #region Properties

        /// <summary>
        /// Gets or sets the request to be sent.
        /// </summary>
        public RESTRequest Request
        {
            get { return _request; }
            set { _request = value; }
        }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public RESTResponse Response
        {
            get { return _response; }
            set { _response = value; }
        }

        /// <summary>
        /// Gets or sets the completed callback.
        /// </summary>
        public RESTService.ServiceCallDelegate Callback
        {
            get { return _callback; }
            set { _callback = value; }
        }

        /// <summary>
        /// Gets or sets the progress callback.
        /// </summary>
        public RESTService.ServiceCallProgressDelegate ProgressCallback
        {
            get { return _progressCallback; }
            set { _progressCallback = value; }
        }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        public float Progress
        {
            get { return _progress; }
        }

        #endregion // Properties


        #region Methods

        /// <summary>
        /// Dispose any acquired resources.
        /// </summary>
        public void Dispose()
        {
            // The coroutine is stopped before the WWW is disposed so MakeCall cannot poll a
            // disposed request on a later tick.
            if (_requestEnumerator != null)
            {
                CoroutineUtils.Instance.StopNonBehaviour(_requestEnumerator);
                _requestEnumerator = null;
            }

            if (_wwwRequest != null)
            {
                _wwwRequest.Dispose();
                _wwwRequest = null;
            }

            _callback = null;
            _progressCallback = null;
            // Clearing the event drops every subscriber, so a disposed dispatcher never reports
            // completion.
            Completed = null;
        }

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <param name="baseUri">Base Uri.</param>
        public void SendRequest(Uri baseUri)
        {
            // A dispatcher handles one request at a time; _requestEnumerator is non-null from
            // start until MakeCall finishes.
            if (_requestEnumerator != null)
            {
                Debug.LogError("This RESTDispatcher is already dealing with a request.");
                return;
            }

            // Merge headers
            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Headers are copied so the content-type, accept and override entries added below
            // never alter the request's own dictionary.
            foreach (KeyValuePair<string, string> pair in _request.Headers)
            {
                headers.Add(pair.Key, pair.Value);
            }

            byte[] body = null;
            string contentType = null;

            // Create full URI
            Uri uri = new Uri(baseUri, _request.Route);
            // AbsoluteUri is already escaped; query keys and values are escaped once as they are
            // appended.
            StringBuilder sb = new StringBuilder(uri.AbsoluteUri);

            // Append query string parameters
            if (_request.QueryParameters.Count > 0)
            {
                sb.Append("?");
                int size         = _request.QueryParameters.Count;
                // endIndex counts the separators still owed, so "&" goes after every pair but the
                // last: three parameters give a=1&b=2&c=3.
                int endIndexBase = size - 1;
                int endIndex     = endIndexBase;
                foreach (KeyValuePair<string, string> pair in _request.QueryParameters)
                {
                    sb.AppendFormat("{0}={1}", Uri.EscapeDataString(pair.Key), Uri.EscapeDataString(pair.Value));
                    if (endIndex-- > 0)
                    {
                        sb.Append("&");
                    }
                }
            }

            // Setup body and content type
            switch (_request.ContentType)
            {
                case ContentType.ApplicationJson:
                    string json = RequestHelper.CreateJSON(_request.Fields);
                    body = Encoding.UTF8.GetBytes(json);
                    contentType = "application/json";
                    break;
                case ContentType.ApplicationXml:
                    contentType = "application/xml";
                    // XML bodies come only from a string field named "xml"; a missing or empty
                    // field completes with an error and sends nothing.
                    if (_request.Fields.ContainsKey("xml"))
                    {
                        RequestFieldValue fieldValue = _request.Fields["xml"];
                        if (!string.IsNullOrEmpty(fieldValue.StringValue))
                        {
                            body = Encoding.UTF8.GetBytes(fieldValue.StringValue);
                        }
                        else
                        {
                            // Each early failure sets an error response and fires Completed
                            // synchronously, before SendRequest returns, with no WWW ever created.
                            _response = new RESTResponse {ErrorMessage = "The 'xml' field is not a valid XML string."};
                            TriggerCompleted();
                            return;
                        }
                    }
                    else
                    {
                        _response = new RESTResponse {ErrorMessage = "Could not locate the 'xml' field. Please ensure that one is set with a valid XML string."};
                        TriggerCompleted();
                        return;
                    }
                    break;
                case ContentType.QueryString:
                    // A query-string request carries no body, so no Content-Length is added below.
                    contentType = "text/plain; charset=\"UTF-8\"";
                    body = null;
                    break;
                case ContentType.FormUrlEncoded:
                    if (_request.Fields.Count == 0)
                    {
                        _response = new RESTResponse { ErrorMessage = "The RESTRequest does not contain any value fields, yet the ContentType was set to ContentType.FormUrlEncoded. Make sure you add value fields using the RESTRequest's SetValueField methods." };
                        TriggerCompleted();
                        return;
                    }
                    WWWForm form = RequestHelper.CreateForm(_request.Fields, null);
                    contentType = "application/x-www-form-urlencoded";
                    body = form.data;
                    foreach (KeyValuePair<string, string> pair in form.headers)
                    {
                        // Headers from the WWWForm overwrite any matching caller header so the
                        // form's own encoding wins.
                        headers[pair.Key.ToString()] = pair.Value.ToString();
                    }
                    break;
                case ContentType.MultipartFormData:
                    if ((_request.Fields.Count == 0) && (_request.BinaryFields.Count == 0))
                    {
                        _response = new RESTResponse { ErrorMessage = "The RESTRequest does not contain any value or binary fields. Make sure you add value fields using the RESTRequest's SetValueField methods, or binary data using the SetBinaryField method." };
                        TriggerCompleted();
                        return;
                    }
                    form = RequestHelper.CreateForm(_request.Fields, _request.BinaryFields);
                    contentType = "multipart/form-data";
                    foreach (KeyValuePair<string, string> pair in form.headers)
                    {
                        // The multipart form's headers carry the boundary, so they replace the
                        // plain "multipart/form-data" value only when the caller set no
                        // Content-Type first.
                        headers[pair.Key.ToString()] = pair.Value.ToString();
                    }
                    body = form.data;
                    break;
                case ContentType.ImageJpg:
                    if (!_request.BinaryFields.ContainsKey("image"))
                    {
                        _response = new RESTResponse {ErrorMessage = "Cannot locate required binary field named 'image' to serve as the body."};
                        TriggerCompleted();
                        return;
                    }
                    contentType = "image/jpeg";
                    // The "image" field must be a RequestImageData; any other binary type
                    // completes with an error.
                    RequestImageData jpgData = _request.BinaryFields["image"] as RequestImageData;
                    if (jpgData == null)
                    {
                        _response = new RESTResponse { ErrorMessage = "Binary field 'image' does not contain any image data." };
                        TriggerCompleted();
                        return;
                    }
                    body = jpgData.ToByteArray();
                    break;
                case ContentType.ImagePng:
                    if (!_request.BinaryFields.ContainsKey("image"))
                    {
                        _response = new RESTResponse {ErrorMessage = "Cannot locate required binary field named 'image' to serve as the body."};
                        TriggerCompleted();
                        return;
                    }
                    contentType = "image/png";
                    RequestImageData pngData = _request.BinaryFields["image"] as RequestImageData;
                    if (pngData == null)
                    {
                        _response = new RESTResponse { ErrorMessage = "Binary field 'image' does not contain any image data." };
                        TriggerCompleted();
                        return;
                    }
                    body = pngData.ToByteArray();
                    break;
                default:
                    _response = new RESTResponse { ErrorMessage = string.Format("Unsupported ContentType value of '{0}' encountered.", _request.ContentType.ToString()) };
                    TriggerCompleted();
                    return;
            }

            // Add the Content-Type / Content-Length headers if not already explicitly added
            if (!headers.ContainsKey("Content-Length") && body != null)
            {
                headers.Add("Content-Length", body.Length.ToString());
            }

            if (!headers.ContainsKey("Content-Type") && !string.IsNullOrEmpty(contentType))
            {
                headers.Add("Content-Type", contentType);
            }

            // Determine Accept type
            string accept = null;
            switch (_request.AcceptType)
            {
                case AcceptType.ApplicationJson:
                    accept = "application/json";
                    break;
                case AcceptType.ApplicationXml:
                    accept = "application/xml";
                    break;
                case AcceptType.ImageJpg:
                    accept = "image/jpeg";
                    break;
                case AcceptType.ImagePng:
                    accept = "image/png";
                    break;
            }

            if (!string.IsNullOrEmpty(accept))
            {
                // Remove then Add lets the AcceptType replace any caller Accept header; DontCare
                // leaves the caller's header in place.
                headers.Remove("Accept");
                headers.Add("Accept", accept);
            }

            // Determine HTTP method override
            string methodOverride = null;
            switch (_request.Method)
            {
                case HttpMethod.Get:
                    methodOverride = "GET";
                    break;
                case HttpMethod.Post:
                    methodOverride = "POST";
                    break;
                case HttpMethod.Put:
                    methodOverride = "PUT";
                    break;
                case HttpMethod.Delete:
                    methodOverride = "DELETE";
                    break;
                case HttpMethod.Inferred:
                    // The rules of HttpMethod.Inferred: form-data gives POST, binary data alone PUT, else GET.
                    methodOverride = _request.Fields.Count > 0 ? "POST" : _request.BinaryFields.Count > 0 ? "PUT" : "GET";
                    break;
            }

            // Any caller override is always removed, and replaced by one of the four methods.
            headers.Remove("X-HTTP-Method-Override");
            if (!string.IsNullOrEmpty(methodOverride))
            {
                headers.Add("X-HTTP-Method-Override", methodOverride);
            }

            // Sign with OAuth Header
            if (_request.OAuthRequestData != null)
            {
                // For signing, the method is taken from whether a body exists, not from
                // _request.Method, so a PUT with a body is signed as POST.
                methodOverride = (body != null) ? "POST" : "GET";
                // A form body's fields are signed too (RFC 5849 3.4.1.3), as CreateForm writes them.
                Dictionary<string, string> parameters = new Dictionary<string, string>(_request.QueryParameters);
                if (_request.ContentType == ContentType.FormUrlEncoded)
                {
                    foreach (KeyValuePair<string, RequestFieldValue> pair in _request.Fields)
                    {
                        parameters[pair.Key] = pair.Value.ToString();
                    }
                }
                IOAuthRequest oAuthRequestData = _request.OAuthRequestData;
                OAuthHeaderData headerData = OAuthUtilities.AuthenticateForOAuth10(
                    uri.AbsoluteUri,
                    methodOverride,
                    oAuthRequestData.ConsumerKey,
                    oAuthRequestData.ConsumerSecret,
                    oAuthRequestData.TokenKey,
                    oAuthRequestData.TokenSecret,
                    parameters);

                // Incomplete credentials (an empty key, or a token without its secret) give no header.
                if (headerData.Header == null)
                {
                    _response = new RESTResponse { ErrorMessage = "The request could not be signed: the OAuth consumer key is empty or the token has no secret." };
                    TriggerCompleted();
                    return;
                }

                headers.Remove(headerData.Header);
                headers.Add(headerData.Header, headerData.Contents);
            }

            _wwwRequest = new WWW(sb.ToString(), body, headers);
            // Completion is reported later from MakeCall, polled each frame by the coroutine
            // helper.
            _requestEnumerator = CoroutineUtils.Instance.StartNonBehaviour(MakeCall);
        }

        /// <summary>
        /// Triggers <see cref="Completed"/>, if necessary.
        /// </summary>
        private void TriggerCompleted()
        {
            if (Completed != null)
            {
                Completed.Invoke(this);
            }
        }

        /// <summary>
        /// Polls the API call, reporting progress until the response has arrived.
        /// </summary>
        /// <returns>True while the request is still in progress.</returns>
        private bool MakeCall(float time)
        {
            // Returning false ends polling; the WWW is disposed and the enumerator cleared before
            // Completed fires, so a handler may send again.
            if (_wwwRequest.isDone)
            {
                if (!string.IsNullOrEmpty(_wwwRequest.error))
                {
                    _response = new RESTResponse(_wwwRequest.responseHeaders) { ErrorMessage = _wwwRequest.error };
                }
                else
                {
                    // Setup the response object the way the client asked for it.
                    switch (_request.AcceptType)
                    {
                        case AcceptType.ImagePng:
                        case AcceptType.ImageJpg:
                            // Falls back to the non-readable texture when no readable one is
                            // available.
                            _response = new RESTResponse(_wwwRequest.texture ?? _wwwRequest.textureNonReadable, _wwwRequest.responseHeaders);
                            break;
                        case AcceptType.ApplicationJson:
                        case AcceptType.ApplicationXml:
                            _response = new RESTResponse(_wwwRequest.text, _wwwRequest.responseHeaders);
                            break;
                        case AcceptType.DontCare:
                            // DontCare tries text, then readable texture, non-readable texture,
                            // then raw bytes, taking the first that is present.
                            if (!string.IsNullOrEmpty(_wwwRequest.text))
                            {
                                _response = new RESTResponse(_wwwRequest.text, _wwwRequest.responseHeaders);
                            }
                            else if (_wwwRequest.texture != null)
                            {
                                _response = new RESTResponse(_wwwRequest.texture, _wwwRequest.responseHeaders);
                            }
                            else if (_wwwRequest.textureNonReadable != null)
                            {
                                _response = new RESTResponse(_wwwRequest.textureNonReadable, _wwwRequest.responseHeaders);
                            }
                            else if (_wwwRequest.bytes != null)
                            {
                                _response = new RESTResponse(_wwwRequest.bytes, _wwwRequest.responseHeaders);
                            }
                            else
                            {
                                _response = new RESTResponse { ErrorMessage = "Cannot infer the expected response data. Please make sure you set an AcceptType on your request." };
                            }
                            break;
                        default:
                            _response = new RESTResponse { ErrorMessage = string.Format("Unsupported AcceptType of '{0}' was given.", _request.AcceptType.ToString()) };
                            break;
                    }
                }
                _wwwRequest.Dispose();
                _wwwRequest = null;
                _requestEnumerator = null;
                TriggerCompleted();
                return false;
            }
            else
            {
                // Progress is reported only while the request is still running; the finishing tick
                // raises Completed instead.
                _progress = _wwwRequest.progress;
                if (_progressCallback != null)
                {
                    _progressCallback(_request, _progress);
                }
            }

            return true;
        }

        #endregion // Methods
    }
}
