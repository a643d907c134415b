/*
 * Converts cache text to and from UTF-8 bytes; a null string passed to Serialize makes
 * Encoding.GetBytes throw ArgumentNullException.
 */
using System.Text;

namespace Teldelix.Combustion.Cache.Translators
{
    public sealed class TextCacheEntryTranslator : ICacheEntryTranslator<string>
    {
        // constructors
        public TextCacheEntryTranslator() { }
        // interface
        public byte[] Serialize(string contents)
        {
            return Encoding.UTF8.GetBytes(contents);
        }
        public string Deserialize(byte[] source)
        {
            return Encoding.UTF8.GetString(source);
        }
    }
}
