namespace Teldelix.Combustion.Net
{
    /// <summary>
    /// Represents a request which will be authenticated via OAuth version 1.0a.
    /// </summary>
    public sealed class OAuth1aRequest : IOAuthRequest
    {
        /// <summary>
        /// Backing field for the 'ConsumerKey' property.
        /// </summary>
        private string _consumerKey;

        /// <summary>
        /// Backing field for the 'ConsumerSecret' property.
        /// </summary>
        private string _consumerSecret;

        /// <summary>
        /// Backing field for the 'TokenKey' property.
        /// </summary>
        private string _tokenKey;

        /// <summary>
        /// Backing field for the 'TokenSecret' property.
        /// </summary>
        private string _tokenSecret;

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuth1aRequest"/> class.
        /// </summary>
        public OAuth1aRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuth1aRequest"/> class.
        /// </summary>
        /// <param name="consumerKey">Consumer key.</param>
        /// <param name="consumerSecret">Consumer secret.</param>
        public OAuth1aRequest(string consumerKey, string consumerSecret)
        {
            // No checks are made here; an empty consumer key or a token without a secret makes
            // signing yield an empty header.
            _consumerKey = consumerKey;
            _consumerSecret = consumerSecret;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OAuth1aRequest"/> class.
        /// </summary>
        /// <param name="consumerKey">Consumer key.</param>
        /// <param name="consumerSecret">Consumer secret.</param>
        /// <param name="tokenKey">Token key.</param>
        /// <param name="tokenSecret">Token secret.</param>
        public OAuth1aRequest(string consumerKey, string consumerSecret, string tokenKey, string tokenSecret)
            : this(consumerKey, consumerSecret)
        {
            // Token fields are optional; leaving TokenKey empty signs the request with the
            // consumer credentials only.
            _tokenKey = tokenKey;
            _tokenSecret = tokenSecret;
        }

        /// <summary>
        /// Gets or sets the consumer key.
        /// </summary>
        public string ConsumerKey
        {
            get { return _consumerKey; }
            set { _consumerKey = value; }
        }

        /// <summary>
        /// Gets or sets the consumer secret.
        /// </summary>
        public string ConsumerSecret
        {
            get { return _consumerSecret; }
            set { _consumerSecret = value; }
        }

        /// <summary>
        /// Gets or sets the token key.
        /// </summary>
        public string TokenKey
        {
            get { return _tokenKey; }
            set { _tokenKey = value; }
        }

        /// <summary>
        /// Gets or sets the token secret.
        /// </summary>
        public string TokenSecret
        {
            get { return _tokenSecret; }
            set { _tokenSecret = value; }
        }
    }
}
