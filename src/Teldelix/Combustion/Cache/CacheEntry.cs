/*
 * Holds the record for one cached file, namely the caller's id, the generated file name on disk,
 * content type, byte size, a compression flag and the last access time, and gives it value
 * equality and a binary form. WriteContents and ReadContents must keep the same field order,
 * because CacheMap writes and reads entries back to back in one stream with no separators.
 * CacheManager stores LastAccessed as UTC milliseconds and sorts on it for least-recently-used
 * cleanup.
 */
using System;
using System.IO;
using System.Text;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Combustion.Cache
{
    public sealed class CacheEntry : IEquatable<CacheEntry>
    {
        private string _originalFileName;
        private long _lastAccessed;
        private string _cachedFileName;
        private CacheEntryType _type;
        /// <summary>
        /// Byte length of the stored file; CacheManager adds and subtracts it to keep its running
        /// SpaceUsed total.
        /// </summary>
        private ulong _cacheSize;
        private bool _isCompressed;
        // constructors
        public CacheEntry() {}
        public CacheEntry(string originalFileName, string cachedFileName, CacheEntryType type, ulong cacheSize, bool isCompressed, long lastAccessed)
        {
            _originalFileName = originalFileName;
            _cachedFileName = cachedFileName;
            _type = type;
            _cacheSize = cacheSize;
            _isCompressed = isCompressed;
            _lastAccessed = lastAccessed;
        }
        // interface
        public string OriginalFileName { get { return _originalFileName; } set { _originalFileName = value; } }
        public string CachedFileName { get { return _cachedFileName; } set { _cachedFileName = value; } }
        public CacheEntryType Type { get { return _type; } set { _type = value; } }
        public ulong CacheSize { get { return _cacheSize; } set { _cacheSize = value; } }
        public bool IsCompressed { get { return _isCompressed; } set { _isCompressed = value; } }
        public long LastAccessed { get { return _lastAccessed; } set { _lastAccessed = value; } }
        public bool Equals(CacheEntry other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // All six fields take part, so two records for the same file stop being equal once
            // either one's LastAccessed is updated.
            return (_originalFileName.Equals(other._originalFileName)
                && _cachedFileName.Equals(other._cachedFileName)
                && _cacheSize == other._cacheSize
                && _type == other._type
                && _isCompressed == other._isCompressed
                && _lastAccessed == other._lastAccessed);
        }
        public override bool Equals(object obj)
        {
            var other = obj as CacheEntry;
            if (other == null)
                return false;
            return Equals(other);
        }
        /// <summary>
        /// Built from the same fields that Equals compares, so equal entries share a hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing when the
            // project compiles with overflow checking.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (_originalFileName == null ? 0 : _originalFileName.GetHashCode());
                hash = hash * 31 + (_cachedFileName == null ? 0 : _cachedFileName.GetHashCode());
                hash = hash * 31 + _cacheSize.GetHashCode();
                hash = hash * 31 + _type.GetHashCode();
                hash = hash * 31 + _isCompressed.GetHashCode();
                hash = hash * 31 + _lastAccessed.GetHashCode();
                return hash;
            }
        }
        /// <summary>
        /// BinaryWriter.Write(string) writes a length prefix before the characters and throws
        /// ArgumentNullException on null, so both file names must be set before writing.
        /// </summary>
        public void WriteContents(BinaryWriter writer)
        {
            writer.Write(_originalFileName);
            writer.Write(_cachedFileName);
            // The type goes out as its enum name, not its numeric value, so ReadContents parses
            // the name back.
            writer.Write(_type.ToString());
            writer.Write(_cacheSize);
            writer.Write(_isCompressed);
            writer.Write(_lastAccessed);
        }
        public bool ReadContents(BinaryReader reader)
        {
            // read data store on disk
            _originalFileName = reader.ReadString();
            _cachedFileName = reader.ReadString();
            // If the type name does not parse, the method returns false with the reader just past
            // the type string, so the size, flag and time fields stay unread in the stream.
            if (!EnumUtils.TryParse(reader.ReadString(), true, out _type))
                return false;
            _cacheSize = reader.ReadUInt64();
            _isCompressed = reader.ReadBoolean();
            _lastAccessed = reader.ReadInt64();
            return true;
        }
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("[CacheEntry] ");
            builder.AppendFormat("OriginalFileName: {0}", _originalFileName);
            builder.AppendFormat(", CachedFileName: {0}", _cachedFileName);
            builder.AppendFormat(", Type: {0}", _type.ToString());
            builder.AppendFormat(", CacheSize: {0}", _cacheSize.ToString());
            builder.AppendFormat(", IsCompressed: {0}", _isCompressed.ToString());
            builder.AppendFormat(", LastAccessed: {0}", _lastAccessed.ToString());
            return builder.ToString();
        }
        // operator overloads
        public static bool operator ==(CacheEntry left, CacheEntry right)
        {
            // Handles a null left side here; a null right side reaches Equals(CacheEntry), which
            // returns false.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            return left.Equals(right);
        }
        /// <summary>
        /// Returns true when exactly one side is null, and false when both are null.
        /// </summary>
        public static bool operator !=(CacheEntry left, CacheEntry right)
        {
            return !(left == right);
        }
    }
}
