namespace Teldelix.Combustion.Cache
{
        /// <summary>
        /// Defines an interface that enables cache contents to be converted to/from byte arrays to be 
        /// serialized to a cache store.
        /// </summary>
        /// <typeparam name="TCacheData">The type of cache content to be serialized/deserialized.</typeparam>
        public interface ICacheEntryTranslator<TCacheData> where TCacheData : class
        {
                /// <summary>
                /// Serializes the specified <see cref="TCacheData"/> instance into a byte array.
                /// </summary>
                /// <param name="contents">The content to be serialized.</param>
                /// <returns>An array of bytes representing the content.</returns>
                byte[] Serialize(TCacheData contents);

                /// <summary>
                /// Deserializes the specified array of bytes into a <see cref="TCacheData"/> instance.
                /// </summary>
                /// <param name="source">An array of bytes to be deserialized.</param>
                /// <returns>A serialized representation of the byte array provided.</returns>
                TCacheData Deserialize(byte[] source);
        }
}
