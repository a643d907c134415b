namespace Teldelix.Combustion.Cache
{
        /// <summary>
        /// Defines the different types of cache entries that can be cached to the local cache store.
        /// </summary>
        public enum CacheEntryType
        {
                /// <summary>
                /// A textual content cache entry. Text entries are simple strings that are cached for storage.
                /// </summary>
                Text,

                /// <summary>
                /// An image content cache entry. Image entries represent raw image bytes and are not processed in any manner.
                /// </summary>
                Image,

                /// <summary>
                /// A blob content cache entry. Blob entries represent raw byte arrays that are not further parsed or processed.
                /// This is typically the basis on which all other cache entries are built; it provides direct access to the cached bytes.
                /// </summary>
                Blob
        }
}
