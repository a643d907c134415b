using System;
using Teldelix.Combustion.Utilities;
using UnityEngine;

namespace Teldelix.Combustion
{
    /// <summary>
    /// Used to wrap up data about a request represented by a URL, a selected version, and a boolean representing whether
    /// or not the file should cache (MacOS/iOS only).
    /// </summary>
    /// <remarks>Version numbers must be a positive integer. If you specify a number less than one, one will be automatically assigned.</remarks>
    public struct AssetBundleRequest
    {
        /// <summary>
        /// Initializes a new instance of the AssetBundleRequest object.
        /// </summary>
        /// <param name="url">The URL location for the file.</param>
        /// <param name="version">The version of the asset.</param>
        /// <param name="cache">Should this file cache? NOTE: This is only relevant on the MacOS/iOS platforms.</param>
        public AssetBundleRequest(Uri url, int version, bool cache)
        {
            _url = url;
            // Versions below one are raised to one here and in the Version setter, so a request
            // built this way always has a version of at least one; for example, 0 or -5 becomes 1.
            _version = Mathf.Max(1, version);
            _cache = cache;
        }

        /// <summary>
        /// Gets or sets a URL that represents the file location.
        /// </summary>
        /// <value>A URL that specifies the file location.</value>
        public Uri Url
        {
            get { return _url; }
            set { _url = value; }
        }

        /// <summary>
        /// Gets or sets a version number for this asset.
        /// </summary>
        /// <value>A version number for the asset.</value>
        /// <remarks>Version numbers must be a positive integer. If you specify a number less than one, one will be automatically assigned.</remarks>
        public int Version
        {
            get { return _version; }
            set { _version = Mathf.Max(1, value); }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether the asset should be cached. NOTE: This is only realvent on the iOS/MacOS
        /// platforms.
        /// </summary>
        /// <value><b>true</b> if this asset should be cached, <b>false</b> otherwise.</value>
        public bool Cache
        {
            get { return _cache; }
            set { _cache = value; }
        }

        /// <summary>
        /// Gets a boolean value indicating whether the request is valid.
        /// </summary>
        /// <value><b>true</b> if the request is valid, <b>false</b> otherwise.</value>
        public bool IsValid
        {
            // A relative URI fails this check even when it is not null. The version test can only
            // fail for a default-constructed struct, where _version is zero because the
            // constructor never ran.
            get { return _url != null && _url.IsAbsoluteUri && _version > 0; }
        }

        /// <summary>
        /// Gets a string representation of the AssetBundleRequest object.
        /// </summary>
        /// <returns>A string representation of the AssetBundleRequest object.</returns>
        public override string ToString()
        {
            // The Uri itself is formatted, so a null URL (a default struct) prints as empty and a
            // relative URI as given; AssetManager reports invalid requests with this text.
            return string.Format(
                "[AssetBundleRequest: Url={0}, Version={1}, Cache={2}]",
                _url,
                _version.ToString(),
                _cache.ToString());
        }

        private Uri _url;
        private int _version;
        private bool _cache;
    }
}
