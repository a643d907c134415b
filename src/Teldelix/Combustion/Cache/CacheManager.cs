using System;
using System.Collections.Generic;
using System.IO;
using Teldelix.Combustion.Cache.Translators;
using Teldelix.Combustion.IO;
using Object = UnityEngine.Object;
using Texture2D = UnityEngine.Texture2D;

namespace Teldelix.Combustion.Cache
{
    /// <summary>
    /// Disk cache keyed by caller id: every change to the index is written to "cache/cachefile" and
    /// the total size is held at or below RequestedCacheSize. Until the index has loaded, Add,
    /// Remove and Clear do nothing, Contains returns false and Get answers null.
    /// </summary>
    public class CacheManager : BaseManager
    {
        // member variables
        private readonly Dictionary<string, KeyValuePair<string, GetCallback>> _readFileMap = new Dictionary<string, KeyValuePair<string, GetCallback>>();
        private readonly Dictionary<string, string> _writeFileMap = new Dictionary<string, string>();
        private CacheMap _cacheMap;
        private bool _isEnabled = true;
        private bool _isReady;
        private ulong _requestedCacheSize = 52428800UL;
        private ulong _spaceUsed;
        // callbacks
        public delegate void GetCallback(string id, object cachedObject);
        // file buffer
        private const int BUFFER_SIZE = 65535;
        /// <summary>
        /// This static field is initialised from CACHE_DIR; that works only because CACHE_DIR is a
        /// const and needs no initialisation order.
        /// </summary>
        private static readonly String CACHE_FILE = Path.Combine(CACHE_DIR, "cachefile");
        // file storage location
        private const FileLocation STORAGE_LOCATION = FileLocation.Permanent;
        // cache directory
        private const string CACHE_DIR = "cache";
        // maximum cache size
        public const ulong MAX_CACHE_SIZE = 52428800UL;

        // constructors
        public CacheManager()
        {
            // no caching support on webplayer
            if (UnityEngine.Application.isWebPlayer)
                _isEnabled = false;
        }

        // member functions
        private void LoadOrCreateCacheMap()
        {
            // ensure cache directory exists
            if (!Directory.Exists(CACHE_DIR))
                Directory.CreateDirectory(Path.Combine(UnityEngine.Application.temporaryCachePath, CACHE_DIR));
            // execute callback after loading the index
            FileService.Subscribe(OnLoadCacheMapComplete);
            // attempt to load cache map from disk
            FileService.ReadFile(CACHE_FILE);
        }
        /// <summary>
        /// Runs once for the index read, then hands over to OnFileActionComplete, so file events
        /// are never handled by both handlers at once.
        /// </summary>
        private void OnLoadCacheMapComplete(FileEventArgs args)
        {
            // Other file events can arrive while this handler is subscribed; they are ignored
            // here.
            if(args.ActionType != FileActionType.Read || !args.FileName.Equals(CACHE_FILE))
                return;
            // unsubscribe from event
            FileService.Unsubscribe(OnLoadCacheMapComplete);
            // Starts empty so that a read failure other than "not found" still leaves a usable,
            // empty map.
            _cacheMap = new CacheMap();
            // parse cache map
            var readArgs = args as ReadFileEventArgs;
            if(readArgs.Result == FileOperationResult.Success && readArgs.Contents != null)
            {
                using(Stream stream = new MemoryStream(readArgs.Contents))
                    ParseCacheMap(stream);
             }
            // create a new cache map
            else if(readArgs.Result == FileOperationResult.FileNotFound)
                WriteCacheMap();
            // compute size of cache
            foreach(var kvPair in _cacheMap)
                _spaceUsed += kvPair.Value.CacheSize;
            // check if we have enough space to fulfill requested size
            PerformCleanupLRU();
            // we are done
            _isReady = true;
            // subscribe to file events
            FileService.Subscribe(OnFileActionComplete);
            // notify observers
            if (Ready != null)
                Ready();
        }
        /// <summary>
        /// Evicts entries oldest LastAccessed first until the total fits. With a limit of 50 MB and
        /// 60 MB used, entries are removed one by one until the total drops to 50 MB or below.
        /// </summary>
        private void PerformCleanupLRU()
        {
            // cache has enough space, no need to cleanup
            if(_spaceUsed < _requestedCacheSize)
                return;
            // get entries sorted by oldest first
            var entries = new List<CacheEntry>(_cacheMap.Values);
            // LastAccessed is milliseconds from UtcNow ticks, so a smaller value means an older
            // access.
            entries.Sort((l, r) => l.LastAccessed.CompareTo(r.LastAccessed));
            // remove everything until we are under limit
            var index = 0;
            while(_spaceUsed > _requestedCacheSize)
            {
                var entry = entries[index];
                _spaceUsed -= entry.CacheSize;
                _cacheMap.Remove(entry.OriginalFileName);
                FileService.DeleteFile(Path.Combine(CACHE_DIR, entry.CachedFileName));
                ++index;
            }
        }
        /// <summary>
        /// Completes pending reads and writes. Each read is matched by its relative path in
        /// _readFileMap, and the index is saved after each completed read or write.
        /// </summary>
        private void OnFileActionComplete(FileEventArgs args)
        {
            switch(args.ActionType)
            {
                case FileActionType.Read:
                {
                    // process read request
                    if (_readFileMap.ContainsKey(args.FileName))
                    {
                        // fetch request
                        var request = _readFileMap[args.FileName];
                        CacheEntry entry;
                        // The entry may have been removed or evicted while the read was pending.
                        if (!_cacheMap.TryGetValue(request.Key, out entry))
                        {
                            request.Value(request.Key, null);
                            return;
                        }
                        // no contents were read
                        var readArgs = args as ReadFileEventArgs;
                        // A read that failed answers null and clears the request, so a later Get
                        // for the same id reads again.
                        if (readArgs.Contents == null)
                        {
                            request.Value(request.Key, null);
                            _readFileMap.Remove(args.FileName);
                            return;
                        }
                        // mark item as recently used
                        entry.LastAccessed = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalMilliseconds;
                        // deserialize contents
                        object data;
                        switch (entry.Type)
                        {
                            case CacheEntryType.Image:
                                {
                                    var translator = new ImageCacheEntryTranslator();
                                    data = translator.Deserialize(readArgs.Contents);
                                    break;
                                }
                            case CacheEntryType.Text:
                                {
                                    var translator = new TextCacheEntryTranslator();
                                    data = translator.Deserialize(readArgs.Contents);
                                    break;
                                }
                            default:
                                {
                                    data = readArgs.Contents;
                                    break;
                                }
                        }
                        // return callback
                        request.Value(request.Key, data);
                        _readFileMap.Remove(args.FileName);
                        // write cache map to disk
                        WriteCacheMap();
                    }
                    break;
                }
                case FileActionType.Write:
                {
                    // do not process cachefile write request
                    if(args.FileName.Equals(CACHE_FILE))
                        break;
                    // process write request
                    if(_writeFileMap.ContainsKey(args.FileName))
                    {
                        // flush request
                        _writeFileMap.Remove(args.FileName);
                        // write cache map to disk
                        WriteCacheMap();
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// GetBuffer returns the whole internal buffer, which can be longer than the data written,
        /// so the saved file may end with zero bytes. Those bytes add nothing to the byte sum
        /// checked on load.
        /// </summary>
        private void WriteCacheMap()
        {
            byte[] contents;
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    _cacheMap.WriteContents(writer);
                    contents = stream.GetBuffer();
                }
            }
            FileService.WriteToFile(CACHE_FILE, contents, FileLocation.Permanent);
        }
        /// <summary>
        /// Loads the index and then drops entries whose cache file no longer resolves to a full
        /// path, saving the index again if any were dropped.
        /// </summary>
        private void ParseCacheMap(Stream inputStream)
        {
            if (_cacheMap == null)
                _cacheMap = new CacheMap();
            using (var reader = new BinaryReader(inputStream))
            {
                // parse source file, add contents of file to cache map
                if(!_cacheMap.ReadContents(reader))
                    return; // no content
            }
            // find entries with missing files
            var removeIds = new List<string>();
            foreach (var kvPair in _cacheMap.Values)
            {
                var fullPath = FileService.GetFullPath(Path.Combine(CACHE_DIR, kvPair.CachedFileName));
                if (String.IsNullOrEmpty(fullPath))
                    removeIds.Add(kvPair.OriginalFileName);
            }
            // remove invalid file entries
            if (removeIds.Count > 0)
            {
                for (var index = 0; index < removeIds.Count; ++index)
                    _cacheMap.Remove(removeIds[index]);
                // write revised cache map back to disk
                WriteCacheMap();
            }
        }

        // interface
        public bool IsEnabled { get { return _isEnabled; } }
        public bool IsReady { get { return _isReady; } }
        /// <summary>
        /// Values above MAX_CACHE_SIZE (50 MB, 52428800 bytes) are held at the maximum.
        /// </summary>
        public ulong RequestedCacheSize
        {
            get { return _requestedCacheSize; }
            set
            {
                // clamp cache size within bounds
                if (value >= MAX_CACHE_SIZE)
                    _requestedCacheSize = MAX_CACHE_SIZE;
                else
                    _requestedCacheSize = value;
            }
        }
        public ulong SpaceUsed { get { return _spaceUsed; } }
        public event Action Ready;
        protected override void OnDispose()
        {
            FileService.Unsubscribe(OnLoadCacheMapComplete);
            FileService.Unsubscribe(OnFileActionComplete);
            // write cache map to disk
            if (_cacheMap != null)
                WriteCacheMap();
        }
        /// <summary>
        /// Keeps trying to load the index each frame until _isReady is set by the load callback.
        /// </summary>
        protected override void OnUpdate(ref float deltaTime)
        {
            // no update required
            if (!_isEnabled)
                return;
            // check for an existing cache or load one from disk
            if (!_isReady)
                LoadOrCreateCacheMap();
        }
        public void Add(string id, Texture2D texture, bool encodeAsPNG)
        {
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");
            if (texture == null)
                throw new ArgumentNullException("texture");
            var translator = new ImageCacheEntryTranslator(encodeAsPNG);
            var buffer = translator.Serialize(texture);
            Add(id, buffer, CacheEntryType.Image);
        }
        public void Add(string id, string contents)
        {
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");
            if (contents == null)
                throw new ArgumentNullException("contents");
            var translator = new TextCacheEntryTranslator();
            var buffer = translator.Serialize(contents);
            Add(id, buffer, CacheEntryType.Text);
        }
        public void Add(string id, byte[] contents)
        {
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");
            if (contents == null)
                throw new ArgumentNullException("contents");
            Add(id, contents, CacheEntryType.Blob);
        }
        /// <summary>
        /// Silently ignores ids that are already cached and items larger than the whole cache. The
        /// entry is recorded and space reserved before the file write starts.
        /// </summary>
        public void Add(string id, byte[] contents, CacheEntryType type)
        {
            // skip unless we are enabled, cache is active and we do not have this id
            if (!_isEnabled || !_isReady || _cacheMap.ContainsKey(id))
                return;
            var length = (ulong) contents.LongLength;
            // buffer to add is too big for the cache
            if(length > _requestedCacheSize)
                return;
            // generate new id
            var guid = Guid.NewGuid();
            // A GUID without dashes gives a unique 32-character file name, independent of the id.
            var cacheFileName = guid.ToString().Replace("-", String.Empty);
            var relativePath = Path.Combine(CACHE_DIR, cacheFileName);
            // create cache entry
            var cacheEntry = new CacheEntry
            {
                OriginalFileName = id,
                CachedFileName = cacheFileName,
                CacheSize = length,
                Type = type,
                LastAccessed = (long)TimeSpan.FromTicks(DateTime.UtcNow.Ticks).TotalMilliseconds
            };
            _spaceUsed += cacheEntry.CacheSize;
            _cacheMap.Add(id, cacheEntry);
            // make sure we do not go over cache size
            PerformCleanupLRU();
            // write cache contents to disk; the index is saved when the write completes
            _writeFileMap[relativePath] = id;
            FileService.WriteToFile(relativePath, contents, STORAGE_LOCATION);
        }
        public void Remove(string id)
        {
            // no update required
            if (!_isEnabled || !_isReady)
                return;
            // attempt to remove entry from cache
            if(_cacheMap.ContainsKey(id))
            {
                // fetch cache entry
                var entry = _cacheMap[id];
                _spaceUsed -= entry.CacheSize;
                _cacheMap.Remove(id);
                // write updated cachemap to disk
                WriteCacheMap();
                // delete cached file from disk
                FileService.DeleteFile(Path.Combine(CACHE_DIR, entry.CachedFileName));    
            }
        }
        /// <summary>
        /// Saves the index once after all removals instead of once per id.
        /// </summary>
        public void Remove(string[] ids)
        {
            // no update required
            if (!_isEnabled || !_isReady)
                return;
            // remove items from cache
            for(var index = 0; index < ids.Length; ++index)
            {
                var id = ids[index];
                // cannot remove an item that doesn't exist
                if (!_cacheMap.ContainsKey(id))
                    continue;
                // fetch cache entry
                var entry = _cacheMap[id];
                _cacheMap.Remove(id);
                _spaceUsed -= entry.CacheSize;
                // delete cached file from disk
                FileService.DeleteFile(Path.Combine(CACHE_DIR, entry.CachedFileName));    
            }
            // write updated cachemap to disk
            WriteCacheMap();
        }
        public bool Contains(string id)
        {
            if (!_isEnabled || !_isReady)
                return false;
            return _cacheMap.ContainsKey(id);
        }
        /// <summary>
        /// Calls back at once with null on a miss. Otherwise the callback arrives later, from the
        /// file read event.
        /// </summary>
        public void Get(string id, GetCallback callback)
        {
            // skip unless we are enabled
            if(!_isEnabled || !_isReady)
            {
                callback(id, null);
                return;
            }
            // cache does not have file
            if(!_cacheMap.ContainsKey(id))
            {
                callback(id, null);
                return;
            }
            var relativePath = Path.Combine(CACHE_DIR, _cacheMap[id].CachedFileName);
            // While a read of the same file is pending, a second Get is dropped and its callback
            // is never called.
            if (!_readFileMap.ContainsKey(relativePath))
            {
                var fullPath = FileService.GetFullPath(relativePath);
                if (String.IsNullOrEmpty(fullPath))
                {
                    callback(id, null);
                    return;
                }
                _readFileMap.Add(relativePath, new KeyValuePair<string, GetCallback>(id, callback));
                FileService.ReadFile(relativePath);
            }
        }
        // remove all entries from cache
        public void Clear()
        {
            // no update required
            if (!_isEnabled || !_isReady)
                return;
            // Entries are copied out before Clear so their files can still be deleted afterwards.
            var values = new CacheEntry[_cacheMap.Count];
            _cacheMap.Values.CopyTo(values, 0);
            _cacheMap.Clear();
            _spaceUsed = 0;
            WriteCacheMap();
            // delete cache files
            foreach(var entry in values)
                FileService.DeleteFile(Path.Combine(CACHE_DIR, entry.CachedFileName));
        }

        // delegates
        private delegate void LoadCachedFileCallback(byte[] contents);
    }
}
