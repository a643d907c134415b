namespace Teldelix.Combustion
{
        /// <summary>
        /// Defines all the different types of assets that Combustion supports.
        /// </summary>
        public enum AssetType
        {
                /// <summary>
                /// The asset at the requested path does not exist or an invalid path was specified.
                /// </summary>
                Unknown,

                /// <summary>
                /// Provides access to the raw set of bytes on which higher-level formats like text or textures are built.
                /// </summary>
                ByteArray,

                /// <summary>
                /// This asset provides textual content, which can be obtained as a single string value.
                /// </summary>
                Text,

                /// <summary>
                /// A group of assets that have been exported into a single unit, containing an arbitrary number or kind of supported assets.
                /// </summary>
                AssetBundle,

                /// <summary>
                /// This asset represents a texture, perhaps loaded from disk or over the network.
                /// </summary>
                Texture,

                /// <summary>
                /// This asset represents a texture similar to a standard <see cref="AssetType.Texture"/>, but this texture has been loaded in a non-readable
                /// manner. Typically, textures are only marked non-readable when memory optimization is of the utmost importance and the texture 
                /// content is not expected to change at runtime.
                /// </summary>
                TextureNonReadable,

                /// <summary>
                /// This asset provides access to an <see cref="AudioClip"/> asset, which can be played.
                /// </summary>
                AudioClip,

                /// <summary>
                /// This asset provides access to a <see cref="MovieTexture"/> asset, which can be played.
                /// </summary>
                Movie
        }
}
