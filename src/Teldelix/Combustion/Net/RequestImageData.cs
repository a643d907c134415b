/*
 * Turns a Texture2D into PNG or JPEG bytes for a request upload, and gives the matching content
 * type and file name for that format. The texture is re-encoded on every ToByteArray call rather
 * than cached, so later changes to its pixels are reflected in what is sent. Quality only affects
 * JPEG encoding.
 */
using UnityEngine;

namespace Teldelix.Combustion.Net
{
    public sealed class RequestImageData : IRequestBinaryData
    {
        #region Public Enumerators

        public enum RequestImageDataType
        {
            JPEG,
            PNG
        }

        #endregion

        #region Private Fields

        private readonly RequestImageDataType _type;

        private readonly Texture2D _texture;

        private readonly string _contentType;

        /// <summary>
        /// The initializer is always overwritten, because both constructors end in the one that
        /// sets quality.
        /// </summary>
        private readonly int _quality = 100;

        #endregion

        #region Public Properties

        public string Name
        {
            get { return _texture.name; }
        }

        public string ContentType
        {
            get { return _contentType; }
        }

        #endregion

        #region IRequestBinaryData Members

        public byte[] ToByteArray()
        {
            switch (_type)
            {
                case RequestImageDataType.PNG:
                    return _texture.EncodeToPNG();
                case RequestImageDataType.JPEG:
                    return _texture.EncodeToJPG(_quality);
                // An unrecognised type gives an empty array.
                default:
                    return new byte[0];
            }
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Defaults to PNG; the quality of 100 is kept but PNG encoding does not read it.
        /// </summary>
        public RequestImageData(Texture2D texture) : this(texture, RequestImageDataType.PNG, 100)
        {
        }

        public RequestImageData(Texture2D texture, RequestImageDataType type, int quality)
        {
            _texture = texture;
            _type = type;
            // Negative values are clamped up to 0; there is no upper clamp, so 150 is stored as
            // 150.
            _quality = Mathf.Max(0, quality);

            // Any other enum value leaves _contentType null.
            switch (_type)
            {
                case RequestImageDataType.PNG:
                    _contentType = "image/png";
                    break;
                case RequestImageDataType.JPEG:
                    _contentType = "image/jpeg";
                    break;
            }
        }

        #endregion

        #region Public Methods

        public string GetFileName()
        {
            switch (_type)
            {
                case RequestImageDataType.PNG:
                    return "Image.png";
                case RequestImageDataType.JPEG:
                    return "Image.jpeg";
                default:
                    return string.Empty;
            }
        }

        #endregion
    }
}
