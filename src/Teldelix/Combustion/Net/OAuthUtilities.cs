namespace Teldelix.Combustion.Net
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Utils class for helper methods generating OAuth 1.0 headers.
    /// </summary>
    internal static class OAuthUtilities
    {
        #region Methods

        /// <summary>
        /// Creates a OAuth 1.0 formatted header for the passed values.
        /// </summary>
        /// <param name="apiURL">Target api URL.</param>
        /// <param name="httpMethod">Request HTTP Method.</param>
        /// <param name="consumerKey">Consumer key.</param>
        /// <param name="consumerSecret">Secret.</param>
        /// <param name="token">Optional token key.</param>
        /// <param name="tokenSecret">If token is not null, token secret.</param>
        /// <param name="parameters">Optional parameters dictionary. The dictionary should use as keys the possible variables that can be transfered over query string, and their defining request value as the dictionary value associated with its key.</param>
        /// <returns>The generated OAuth 1.0 header data.</returns>
        public static OAuthHeaderData AuthenticateForOAuth10(string apiURL, string httpMethod, string consumerKey, string consumerSecret, string token, string tokenSecret, IDictionary<string, string> parameters)
        {
            // An empty key, or a token without its secret, returns a default value whose Header is
            // null rather than throwing.
            if (string.IsNullOrEmpty(consumerKey))
            {
                return new OAuthHeaderData();
            }

            if (!string.IsNullOrEmpty(token) && string.IsNullOrEmpty(tokenSecret))
            {
                return new OAuthHeaderData();
            }

            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1);
            // Timestamp is whole seconds since the Unix epoch, truncated.
            long timestamp = (long)ts.TotalSeconds;
            string timestampString = timestamp.ToString();
            List<KeyValuePair<string, string>> vals = new List<KeyValuePair<string, string>>();

            // Add any custom parameters
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> pair in parameters)
                {
                    vals.Add(new KeyValuePair<string, string>(pair.Key, pair.Value));
                }
            }

            vals.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            vals.Add(new KeyValuePair<string, string>("oauth_signature_method", "HMAC-SHA1"));
            vals.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            vals.Add(new KeyValuePair<string, string>("oauth_timestamp", timestampString));
            if (!string.IsNullOrEmpty(token))
            {
                vals.Add(new KeyValuePair<string, string>("oauth_token", token));
            }
            Guid randomUID = Guid.NewGuid();
            string strippedID = randomUID.ToString().Replace("-", string.Empty);
            // The nonce is the first 10 hex digits of a new GUID with dashes stripped.
            string nonce = strippedID.Substring(0, 10);
            vals.Add(new KeyValuePair<string, string>("oauth_nonce", nonce));

            // Pairs are sorted by key only, in ordinal order as RFC 5849 asks (a culture-sensitive
            // order would put "Page" after "oauth_nonce"); equal keys keep no defined order.
            vals.Sort((l, r) => { return string.CompareOrdinal(l.Key, r.Key); });

            int size         = vals.Count;
            int endIndexBase = size - 1;
            int endIndex     = endIndexBase;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < vals.Count; i++)
            {
                KeyValuePair<string, string> pair = vals[i];
                sb.AppendFormat("{0}={1}", pair.Key, Uri.EscapeDataString(pair.Value));
                if (endIndex-- > 0)
                {
                    sb.Append('&');
                }
            }
            string vString = sb.ToString();
            string sigParam = string.Format("{0}&{1}&{2}", Uri.EscapeDataString(httpMethod), Uri.EscapeDataString(apiURL), Uri.EscapeDataString(vString));
            // The signing key is "consumerSecret&tokenSecret", each percent-encoded, with the token
            // part empty when no token secret exists.
            string keyString = Uri.EscapeDataString(consumerSecret ?? string.Empty) + "&";
            if (!string.IsNullOrEmpty(tokenSecret))
            {
                keyString += Uri.EscapeDataString(tokenSecret);
            }

            byte[] key        = Encoding.UTF8.GetBytes(keyString);
            byte[] paramBytes = Encoding.UTF8.GetBytes(sigParam);

            HMACSHA1 hashFunc = new HMACSHA1(key);
            byte[] hashedBytes = hashFunc.ComputeHash(paramBytes);
            string finalSignature = Convert.ToBase64String(hashedBytes);

            sb.Remove(0, sb.Length);
            sb.AppendFormat("OAuth oauth_consumer_key=\"{0}\",", consumerKey);
            if (!string.IsNullOrEmpty(token))
            {
                sb.AppendFormat("oauth_token=\"{0}\",", token);
            }
            sb.AppendFormat("oauth_signature_method=\"{0}\",", "HMAC-SHA1");
            // The Base64 signature is escaped because '+', '/' and '=' are not allowed raw in a
            // header value.
            sb.AppendFormat("oauth_signature=\"{0}\",", Uri.EscapeDataString(finalSignature));
            sb.AppendFormat("oauth_timestamp=\"{0}\",", timestampString);
            sb.AppendFormat("oauth_nonce=\"{0}\",", nonce);
            sb.AppendFormat("oauth_version=\"{0}\"", "1.0");

            string headerString = sb.ToString();

            return new OAuthHeaderData("Authorization", headerString);
        }

        #endregion // Methods
    }
}
