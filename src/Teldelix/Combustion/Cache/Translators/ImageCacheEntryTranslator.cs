/*
 * Converts textures to encoded image bytes for the cache and back, choosing PNG or JPG per
 * translator instance.
 */
using Teldelix.Combustion.Cache.Translators;
using UnityEngine;

namespace Teldelix.Combustion.Cache.Translators
{
    public sealed class ImageCacheEntryTranslator : ICacheEntryTranslator<Texture2D>
    {
        private bool _encodeAsPNG;
        public ImageCacheEntryTranslator(bool encodeAsPNG = true)
        {
            _encodeAsPNG = encodeAsPNG;
        }
        /// <summary>
        /// Null or zero-sized textures yield an empty array instead of reaching the encoder.
        /// </summary>
        public byte[] Serialize(Texture2D contents)
        {
            // invalid data, return empty byte array
            if (contents == null || contents.width == 0 || contents.height == 0)
                return new byte[0];
            byte[] buffer;
            if (_encodeAsPNG)
                buffer = contents.EncodeToPNG();
            else
                buffer = contents.EncodeToJPG();
            return buffer;
        }
        public Texture2D Deserialize(byte[] source)
        {
            // stand-in texture gets overwritten by LoadImage
            var texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
            // LoadImage replaces the 1x1 texture's size and format with those of the decoded image
            // data.
            texture.LoadImage(source);
            return texture;
        }
    }
}
