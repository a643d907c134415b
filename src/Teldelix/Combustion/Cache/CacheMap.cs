/*
 * Wraps a dictionary of CacheEntry records keyed by the caller's id and saves it as one binary
 * block: a five-char signature, the entry count, a byte sum of the entry data, then the entries
 * themselves. WriteContents serializes the entries into a scratch stream first so the sum can
 * precede them, and ReadContents verifies signature and sum before rebuilding any entry. Public
 * key-based members reject null or empty keys with ArgumentNullException, while the indexer getter
 * returns null for a missing key instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Teldelix.Combustion.Cache
{
    public sealed class CacheMap : IDictionary<String, CacheEntry>
    {
        // member variables
        private readonly Dictionary<String, CacheEntry> _cacheEntries = new Dictionary<String, CacheEntry>();
        /// <summary>
        /// Compared char by char on read; with BinaryWriter's default UTF-8 encoding each of these
        /// five characters takes one byte.
        /// </summary>
        private static readonly Char[] SIGNATURE = { 'E', 'H', 'C', 'A', 'C' };

        // constructors
        public CacheMap() {}

        // member functions
        private struct Header
        {
            public char[] signature;
            public int entryCount;
            /// <summary>
            /// Sum of every entry byte taken as an unsigned value; for entry bytes 3 and 255 it is
            /// 258.
            /// </summary>
            public int entryCRC;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// Routes through the public Add so the empty-key check still applies.
        /// </summary>
        void ICollection<KeyValuePair<string, CacheEntry>>.Add(KeyValuePair<string, CacheEntry> item)
        {
            Add(item.Key, item.Value);
        }
        bool ICollection<KeyValuePair<string, CacheEntry>>.Contains(KeyValuePair<string, CacheEntry> item)
        {
            // This and Remove below match only when key and value both agree; the value is
            // compared with CacheEntry.Equals, which includes LastAccessed.
            return ((ICollection<KeyValuePair<string, CacheEntry>>)_cacheEntries).Contains(item);
        }
        void ICollection<KeyValuePair<string, CacheEntry>>.CopyTo(KeyValuePair<string, CacheEntry>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, CacheEntry>>)_cacheEntries).CopyTo(array, arrayIndex);
        }
        bool ICollection<KeyValuePair<string, CacheEntry>>.Remove(KeyValuePair<string, CacheEntry> item)
        {
            return ((ICollection<KeyValuePair<string, CacheEntry>>)_cacheEntries).Remove(item);
        }
        bool ICollection<KeyValuePair<string, CacheEntry>>.IsReadOnly
        {
            get { return false; }
        }

        // interface
        public int Count
        {
            get { return _cacheEntries.Count; }
        }
        public CacheEntry this[string key]
        {
            get
            {
                if(String.IsNullOrEmpty(key))
                    throw new ArgumentNullException("key");
                CacheEntry value;
                _cacheEntries.TryGetValue(key, out value);
                return value;
            }
            set
            {
                if(String.IsNullOrEmpty(key))
                    throw new ArgumentNullException("key");
                if(value == null)
                    throw new ArgumentNullException("value", "You cannot assign a null CacheEntry to the CacheMap.");
                if(_cacheEntries.ContainsKey(key))
                    _cacheEntries[key] = value;
                else
                    _cacheEntries.Add(key, value);
            }
        }
        public ICollection<String> Keys
        {
            get { return _cacheEntries.Keys; }
        }
        /// <summary>
        /// Live view of the dictionary's values; adding or removing entries while enumerating it
        /// throws, which is why callers copy it before removing.
        /// </summary>
        public ICollection<CacheEntry> Values
        {
            get { return _cacheEntries.Values; }
        }
        public bool WriteContents(BinaryWriter writer)
        {
            // build header structure
            var header = new Header();
            header.signature = SIGNATURE;
            header.entryCount = _cacheEntries.Count;
            // compute entry checksum
            byte[] buffer = null;
            using(var memStream = new MemoryStream())
            {
                using (var entryWriter = new BinaryWriter(memStream))
                {
                    // write out each entry
                    foreach (var kvPair in _cacheEntries)
                        kvPair.Value.WriteContents(entryWriter);
                    buffer = memStream.GetBuffer();
                }   
            }
            // compute sum of entries
            for (long index = 0; index < buffer.LongLength; ++index)
                header.entryCRC += buffer[index];
            // write onto existing stream...
            writer.Write(header.signature);
            // The count written here is what ReadContents later uses to decide how many entries to
            // rebuild.
            writer.Write(header.entryCount);
            writer.Write(header.entryCRC);
            // Write(byte[]) adds no length prefix, so ReadContents treats everything after the
            // header as entry data when it sums to the end of the stream.
            writer.Write(buffer);
            return true;
        }
        public bool ReadContents(BinaryReader reader)
        {
            // parse all received parameters
            Header msgHeader;
            msgHeader.signature = reader.ReadChars(CacheMap.SIGNATURE.Length);
            // check valid signature
            for(int index = 0; index < msgHeader.signature.Length; ++index)
            {
                if (CacheMap.SIGNATURE[index] != msgHeader.signature[index])
                    return false;
            }
            // check sum of entry data
            msgHeader.entryCount = reader.ReadInt32();
            // Reads the two Int32 header fields in the order WriteContents wrote them.
            msgHeader.entryCRC = reader.ReadInt32();
            // save local position
            var initialPos = reader.BaseStream.Position;
            int entryCRC = 0;
            // Sums every byte from here to the end of the stream and then rewinds, so the stream
            // must support seeking; CacheManager supplies a MemoryStream.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
                entryCRC += reader.ReadByte();
            reader.BaseStream.Position = initialPos;
            // crc check failed, discard cache...
            if (entryCRC != msgHeader.entryCRC)
                return false;
            // ... this should really never fail now:
            for (int index = 0; index < msgHeader.entryCount; ++index )
            {
                // Entries are rebuilt in stored order and added to whatever the map already holds;
                // an id already present makes Dictionary.Add throw ArgumentException.
                var entry = new CacheEntry();
                entry.ReadContents(reader);
                _cacheEntries.Add(entry.OriginalFileName, entry);
            }
            return true;
        }
        public IEnumerator<KeyValuePair<string, CacheEntry>> GetEnumerator()
        {
            return _cacheEntries.GetEnumerator();
        }
        public void Add(string key, CacheEntry value)
        {
            if (String.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            // A duplicate key throws ArgumentException from Dictionary.Add, whereas the indexer
            // setter replaces the existing entry.
            _cacheEntries.Add(key, value);
        }
        public bool ContainsKey(string key)
        {
            if (String.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            return _cacheEntries.ContainsKey(key);
        }
        public bool Remove(string key)
        {
            if (String.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            return _cacheEntries.Remove(key);
        }
        public bool TryGetValue(string key, out CacheEntry value)
        {
            if (String.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            return _cacheEntries.TryGetValue(key, out value);
        }
        public void Clear()
        {
            _cacheEntries.Clear();
        }
    }
}
