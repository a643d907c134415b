using System.Linq;

namespace Teldelix.Combustion
{
    /// <summary>
    /// Represents a known file type supported by the AssetManagement system. You can retrieve an array of all known file
    /// types using the ToArray static method from the KnownExtensionTypes class.
    /// </summary>
    public sealed class KnownExtensionType
    {
        internal KnownExtensionType(string extension, AssetType type)
        {
            Extension = extension;
            Type = type;
        }

        /// <summary>
        /// Gets the file extension for this known type.
        /// </summary>
        /// <value>The extension.</value>
        public string Extension { get; private set; }
        /// <summary>
        /// Gets the asset type represented by the extension.
        /// </summary>
        /// <value>The asset type.</value>
        public AssetType Type { get; private set; }
    }

    /// <summary>
    /// Represents a mapping that contains a list of all supported file types for the AssetManagement system.
    /// </summary>
    public static class KnownExtensionTypes
    {
        /// <summary>
        /// Converts this instance into an array of supported known extensions.
        /// </summary>
        /// <returns>An array of supported known extensions.</returns>
        public static KnownExtensionType[] ToArray()
        {
            // Each extension appears once. The order is grouped by asset type; no lookup is done
            // here.
            return new[]
            {
                AIF,
                WAV, MP3, OGG, XM, MOD, IT, S3M,
                JPG, JPEG, PNG, TGA, TIFF,
                MOV, MP4,
                TXT, JSON, HTML, HTM, XML, CSV, YAML,
                BYTES,
            };
        }

        #region Extension Types
        // Audio
        private static readonly KnownExtensionType AIF = new KnownExtensionType(".aif", AssetType.AudioClip);
        private static readonly KnownExtensionType WAV = new KnownExtensionType(".wav", AssetType.AudioClip);
        private static readonly KnownExtensionType MP3 = new KnownExtensionType(".mp3", AssetType.AudioClip);
        private static readonly KnownExtensionType OGG = new KnownExtensionType(".ogg", AssetType.AudioClip);
        private static readonly KnownExtensionType XM = new KnownExtensionType(".xm", AssetType.AudioClip);
        private static readonly KnownExtensionType MOD = new KnownExtensionType(".mod", AssetType.AudioClip);
        private static readonly KnownExtensionType IT = new KnownExtensionType(".it", AssetType.AudioClip);
        private static readonly KnownExtensionType S3M = new KnownExtensionType(".s3m", AssetType.AudioClip);
        // Texture
        private static readonly KnownExtensionType JPG = new KnownExtensionType(".jpg", AssetType.Texture);
        private static readonly KnownExtensionType JPEG = new KnownExtensionType(".jpeg", AssetType.Texture);
        private static readonly KnownExtensionType PNG = new KnownExtensionType(".png", AssetType.Texture);
        private static readonly KnownExtensionType TGA = new KnownExtensionType(".tga", AssetType.Texture);
        private static readonly KnownExtensionType TIFF = new KnownExtensionType(".tiff", AssetType.Texture);
        // Movie
        private static readonly KnownExtensionType MOV = new KnownExtensionType(".mov", AssetType.Movie);
        private static readonly KnownExtensionType MP4 = new KnownExtensionType(".mp4", AssetType.Movie);
        // Text
        private static readonly KnownExtensionType TXT = new KnownExtensionType(".txt", AssetType.Text);
        private static readonly KnownExtensionType JSON = new KnownExtensionType(".json", AssetType.Text);
        private static readonly KnownExtensionType HTML = new KnownExtensionType(".html", AssetType.Text);
        private static readonly KnownExtensionType HTM = new KnownExtensionType(".htm", AssetType.Text);
        private static readonly KnownExtensionType XML = new KnownExtensionType(".xml", AssetType.Text);
        private static readonly KnownExtensionType CSV = new KnownExtensionType(".csv", AssetType.Text);
        private static readonly KnownExtensionType YAML = new KnownExtensionType(".yaml", AssetType.Text);
        // Byte Array
        private static readonly KnownExtensionType BYTES = new KnownExtensionType(".bytes", AssetType.ByteArray);
        #endregion
    }
}
