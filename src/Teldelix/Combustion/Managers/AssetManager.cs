using System;
using System.Collections.Generic;
using System.IO;
using Teldelix.Combustion.Attributes;
using Teldelix.Combustion.Internal;
using UnityEngine;

namespace Teldelix.Combustion.Managers
{
    /// <summary>
    /// AssetManager acts as the main API for retrieving and distributing raw Unity assets from disk, memory or from the network.
    /// </summary>
    [BoilerplateDescription("Advanced asset management API.")]
    public sealed class AssetManager : BaseManager
    {
        #region Constant Fields

        /// <summary>
        /// Callers asking for this name in any letter case get the master group. It is never stored
        /// in the group map.
        /// </summary>
        public const string MASTER_GROUP_NAME = "Master";

        #endregion

        #region Backing Members

        /// <summary>
        /// The master group is an assetGroup that is completely independent of the AssetManager's other groups.
        /// </summary>
        private readonly AssetGroup _masterGroup = new AssetGroup(MASTER_GROUP_NAME);

        /// <summary>
        /// Keeps track of all of the assetGroups.
        /// </summary>
        private readonly Dictionary<string, AssetGroup> _groupMap = new Dictionary<string, AssetGroup>();

        /// <summary>
        /// Caches each load request for processing in the AssetManager's update method.
        /// </summary>
        private readonly List<ILoadRequest> _loadRequests = new List<ILoadRequest>();

        #endregion

        /// <summary>
        /// Creates a new instance of AssetManager.
        /// </summary>
        public AssetManager() { }

        /// <summary>
        /// Returns an array of asset groups currently being managed.
        /// </summary>
        public AssetGroup[] Groups
        {
            get
            {
                // An empty map yields a new zero-length array, never null.
                if (_groupMap.Count == 0)
                    return new AssetGroup[0];

                // The array is a snapshot. Groups added or removed later do not change an array
                // already returned.
                AssetGroup[] groupArray = new AssetGroup[_groupMap.Count];
                _groupMap.Values.CopyTo(groupArray, 0);

                return groupArray;
            }
        }

        #region BaseManager Overrides

        /// <summary>
        /// Called when the manager has been disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // The master group is disposed directly because it never has the OnAssetGroupDisposed
            // handler attached.
            _masterGroup.Dispose();

            foreach (AssetGroup assetGroup in _groupMap.Values)
            {
                // The handler is detached before Dispose. Otherwise OnAssetGroupDisposed would
                // remove the entry from _groupMap while the foreach is walking it, and changing a
                // Dictionary during enumeration throws InvalidOperationException.
                assetGroup.Disposing -= OnAssetGroupDisposed;
                assetGroup.Dispose();
            }

            // The map is cleared only after the loop, so enumeration finishes before the
            // collection changes.
            _groupMap.Clear();
        }
        #endregion

        /// <summary>
        /// Returns an asset group from the list of groups loaded. If the group does not exist, creates one.
        /// </summary>
        /// <param name="name">The name of the group you would like to get or create.</param>
        /// <returns>The group.</returns>
        /// <exception cref="ArgumentNullException">The name parameter was null.</exception>
        public AssetGroup GetAssetGroup(string name)
        {
            // An empty name is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            AssetGroup group = null;

            string lower = name.ToLowerInvariant();

            // Only the master name is matched case-insensitively. Other names go to the dictionary
            // with its default comparer, so "Foo" and "foo" become two separate groups.
            if (lower.Equals(MASTER_GROUP_NAME.ToLowerInvariant()))
                return _masterGroup;

            // This gets or creates the group: a missing name always produces a new group. Callers
            // never get null back for a non-empty name.
            if (!_groupMap.TryGetValue(name, out group))
            {
                // Didn't find a group matching the name so we'll construct one and store it in the group map
                group = new AssetGroup(name);
                // A group that disposes itself removes its own entry from the map through this
                // handler. A later call with the same name then creates a fresh group instead of
                // returning a disposed one.
                group.Disposing += OnAssetGroupDisposed;
                _groupMap.Add(name, group);
            }

            return group;
        }

        /// <summary>
        /// Downloads a list of assets from the internet using a UnityEngine.WWW object. Loads the assets into the masters asset group.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been downloayer.  If there is an error with one of the assets during the downloading process
        /// the value of the Error property of the returned Asset will not be null so be sure to check that value during your implementation.  
        /// </summary>
        /// <param name="uris">An array of Uri elements, each one pointing to a file on the internet.</param>
        /// <param name="completedCallback">Called when all of the assets are finished downloading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The uris parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool DownloadAssets(Uri[] uris, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            // These parameterless-group overloads all route into the master group through the
            // group-taking overloads below.
            return DownloadAssets(uris, _masterGroup, completedCallback, progressCallback);
        }

        /// <summary>
        /// Downloads a list of assets from the internet using a UnityEngine.WWW object. Loads the assets into the masters asset group.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been downloaded. This operation gives you more control over how specific assets are cached.
        /// If there is an error with one of the assets during the downloading process then normally the value of
        /// the Error property of the returned Asset won't be null, but in this case there will be an internal exception causing
        /// the value of the Asset object to remain null.
        /// </summary>
        /// <param name="requests">An array of AssetBundleRequest objects.</param>
        /// <param name="completedCallback">Called when all of the assets are finished downloading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The requests parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool DownloadAssetBundles(AssetBundleRequest[] requests, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            return DownloadAssetBundles(requests, _masterGroup, completedCallback, progressCallback);
        }

        /// <summary>
        /// Loads assets located in the resources hierarchy using Unity's Resource.Load async mechanism. Loads the assets into the master asset group.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.
        /// </summary>
        /// <param name="resourcePaths">An array of string elements, each one pointing to a file in the resources hierarchy.</param>
        /// <param name="completedCallback">Called when all of the assets are finished loading from Unity's resources hierarchy.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The paths parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool LoadResourceAssets(string[] resourcePaths, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            return LoadResourceAssets(resourcePaths, _masterGroup, completedCallback, progressCallback);
        }

        /// <summary>
        /// Loads files that are located in the StreamingAssets directory, and stores them in to the AssetGroup assigned to the master.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.
        /// </summary>
        /// <param name="paths">An array of strings, each pointing to a file located in the <see cref="Application.streamingAssetsPath"/>.</param>
        /// <param name="completedCallback">Called when all of the assets are finished loading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The relativePaths parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool LoadStreamingAssets(string[] paths, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            return LoadStreamingAssets(paths, _masterGroup, completedCallback, progressCallback);
        }

        /// <summary>
        /// Loads files from disk using a UnityEngine.WWW object. Loads the assets into the master asset group.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.  If there is an error with one of the assets during the loading process
        /// the value of the Error property of the returned Asset will not be null so be sure to check that value during your implementation.  
        /// </summary>
        /// <param name="paths">An array of string elements, each one pointing to a file on the local disk.</param>
        /// <param name="completedCallback">Called when all of the assets are finished loading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The paths parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool LoadAssetsFromDisk(string[] paths, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            return LoadAssetsFromDisk(paths, _masterGroup, completedCallback, progressCallback);
        }

        /// <summary>
        /// Downloads a list of assets from the internet using a UnityEngine.WWW object. Loads the assets into the group you specify as a parameter.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been downloaded.  If there is an error with one of the assets during the downloading process
        /// the value of the Error property of the returned Asset will not be null so be sure to check that value during your implementation.  
        /// </summary>
        /// <param name="uris">An array of Uri elements, each one pointing to a file on the internet.</param>
        /// <param name="group">The group you want the assets to be stored in for future access.</param>
        /// <param name="completedCallback">Called when all of the assets are finished downloading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The uris parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool DownloadAssets(Uri[] uris, AssetGroup group, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            // An empty array is rejected the same way as null. A request with zero tasks is never
            // queued.
            if (uris == null || uris.Length == 0)
                throw new ArgumentNullException("uris");

            if (group == null)
                throw new ArgumentNullException("group");

            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback", "You must supply a callback to be notified for when the assets have finished loading.");

            List<HTTPLoadRequest.Task> tasks = new List<HTTPLoadRequest.Task>();

            foreach (Uri uri in uris)
            {
                // VALIDATE
                if (!uri.IsAbsoluteUri)
                {
                    // One relative Uri aborts the whole call before anything is queued, so no
                    // callback fires for any entry in the array.
                    throw new NullReferenceException("Encountered an invalid Uri within AssetManager's DownloadAssets. Check your list of Uris.");
                }

                // Duplicates are matched by AbsoluteUri with ordinal string equality. The first
                // occurrence keeps its task and later ones get none.
                if (tasks.Exists(entry => entry.path.Equals(uri.AbsoluteUri)))
                {
                    // The warning is logged only in debug builds. In release builds duplicates are
                    // skipped silently.
                    if (Debug.isDebugBuild)
                        Debug.LogWarningFormat("Encountered a duplicate path entry: {0}", uri.AbsoluteUri);

                    continue;
                }

                // Constructing the WWW object starts the request immediately, so the network work
                // begins here rather than in OnUpdate.
                var task = new HTTPLoadRequest.Task
                {
                    path = uri.AbsoluteUri,
                    www = new WWW(uri.AbsoluteUri),
                    type = DetermineAssetTypeFromPath(uri.AbsolutePath)
                };

                tasks.Add(task);
            }

            // Queued requests are only advanced in OnUpdate. Progress and completion callbacks
            // therefore always run from the update loop, never from inside this call.
            _loadRequests.Add(new HTTPLoadRequest(tasks, group, completedCallback, progressCallback));
            // Every failure on this path throws instead, so this overload only ever returns true.
            return true;
        }

        /// <summary>
        /// Downloads a list of assets from the internet using a UnityEngine.WWW object. Loads the assets into the group you specify as a parameter.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been downloaded. This operation gives you more control over how specific assets are cached.
        /// If there is an error with one of the assets during the downloading process then normally the value of
        /// the Error property of the returned Asset won't be null, but in this case there will be an internal exception causing
        /// the value of the Asset object to remain null.
        /// </summary>
        /// <param name="requests">An array of AssetBundleRequest objects.</param>
        /// <param name="group">The group you want the assets to be stored in for future access.</param>
        /// <param name="completedCallback">Called when all of the assets are finished downloading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The requests parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool DownloadAssetBundles(AssetBundleRequest[] requests, AssetGroup group, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            // An empty array is rejected the same way as null.
            if (requests == null || requests.Length == 0)
                throw new ArgumentNullException("requests");

            if (group == null)
                throw new ArgumentNullException("group");

            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback", "You must supply a callback to be notified for when the assets have finished loading.");

            List<HTTPLoadRequest.Task> tasks = new List<HTTPLoadRequest.Task>();

            foreach (AssetBundleRequest request in requests)
            {
                // VALIDATE
                if (!request.IsValid)
                {
                    throw new NullReferenceException(string.Format("Encountered an invalid AssetBundleRequest '{0}'.", request.ToString()));
                }

                // Bundles are deduplicated by URL only. A second request for the same URL with a
                // different Version or Cache flag is skipped.
                if (tasks.Exists(entry => entry.path.Equals(request.Url.AbsoluteUri)))
                {
                    if (Debug.isDebugBuild)
                        Debug.LogWarningFormat("Encountered a duplicate Uri entry: {0}", request.Url.AbsoluteUri);

                    continue;
                }

                HTTPLoadRequest.Task task = new HTTPLoadRequest.Task
                {
                    path = request.Url.AbsoluteUri,
                    www = request.Cache ? WWW.LoadFromCacheOrDownload(request.Url.AbsoluteUri, request.Version) : new WWW(request.Url.AbsoluteUri),
                    type = AssetType.AssetBundle,
                };

                tasks.Add(task);
            }

            _loadRequests.Add(new HTTPLoadRequest(tasks, group, completedCallback, progressCallback));
            return true;
        }
        
        /// <summary>
        /// Loads an asset located in Unity's resource hierarchy using asynchronous mechanism. Loads the asset into the group you specify as a parameter.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.
        /// </summary>
        /// <param name="resourcePath">Relative to the resources path.</param>
        /// <param name="group">The group you want the assets to be stored in for future access.</param>
        /// <param name="completedCallback">Called when the asset has finished loading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        public bool LoadResourceAsset(string resourcePath, AssetGroup group, Action<Asset> completedCallback, Action<float> progressCallback = null)
        {
            // The single-asset wrapper passes null to the callback unless exactly one asset comes
            // back.
            return LoadResourceAssets(new []{ resourcePath }, group, (Asset[] assets) =>
                                                                            {
                                                                                Asset asset = null;

                                                                                if (assets != null && assets.Length == 1)
                                                                                    asset = assets[0];

                                                                                completedCallback(asset);
                                                                            }, progressCallback);
        }

        /// <summary>
        /// Loads assets located in Unity's resource hierarchy using asynchronous mechanism. Loads the assets into the group you specify as a parameter.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.
        /// </summary>
        /// <param name="resourcePaths">A list of resources paths to load, each one relative to the resources path.</param>
        /// <param name="group">The group you want the assets to be stored in for future access.</param>
        /// <param name="completedCallback">Called when the asset has finished loading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool LoadResourceAssets(string[] resourcePaths, AssetGroup group, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            // An empty array is rejected the same way as null.
            if (resourcePaths == null || resourcePaths.Length == 0)
                throw new ArgumentNullException("resourcePaths");

            if (group == null)
                throw new ArgumentNullException("group");

            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback", "You must supply a callback to be notified for when the assets have finished loading.");

            List<ResourcesLoadRequest.Task> tasks = new List<ResourcesLoadRequest.Task>();

            foreach (string path in resourcePaths)
            {
                // A null or empty entry aborts the whole call before anything is queued.
                if (string.IsNullOrEmpty(path))
                {
                    throw new NullReferenceException("The 'paths' array contains a null or empty entry.");
                }

                // Paths are compared as raw strings. Differently cased or formatted paths to the
                // same resource each get their own task.
                if (tasks.Exists(entry => entry.path.Equals(path)))
                {
                    if (Debug.isDebugBuild)
                        Debug.LogWarningFormat("Encountered a duplicate path entry: {0}", path);

                    continue;
                }

                // Resources.LoadAsync starts the load immediately; OnUpdate only polls it.
                var task = new ResourcesLoadRequest.Task
                {
                    path = path,
                    request = Resources.LoadAsync(path)
                };

                tasks.Add(task);
            }

            _loadRequests.Add(new ResourcesLoadRequest(tasks, group, completedCallback, progressCallback));
            return true;
        }

        /// <summary>
        /// Loads assets located in Unity's streaming assets path asynchronously. WebPlayer builds are not supported.
        /// Loads the assets into the group you specify as a parameter.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.
        /// </summary>
        /// <param name="relativePaths">An array of relative paths pointing to files.</param>
        /// <param name="group">The group you want the assets to be stored in for future access.</param>
        /// <param name="completedCallback">Called when all of the assets are finished loading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The relativePaths parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool LoadStreamingAssets(string[] relativePaths, AssetGroup group, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            // On WebPlayer this returns false before validating anything. It is the only
            // non-throwing false result among the load methods.
            if (Application.isWebPlayer)
            {
                if (Debug.isDebugBuild)
                    Debug.LogError("Due to sandbox security restrictions for WebPlayer, LoadStreamingAssets is not supported.");

                return false;
            }

            // An empty array is rejected the same way as null.
            if (relativePaths == null || relativePaths.Length == 0)
                throw new ArgumentNullException("relativePaths");

            if (group == null)
                throw new ArgumentNullException("group");

            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback", "You must supply a callback to be notified for when the assets have finished loading.");

            List<HTTPLoadRequest.Task> tasks = new List<HTTPLoadRequest.Task>();

            foreach (string path in relativePaths)
            {
                // VALIDATE
                if (string.IsNullOrEmpty(path))
                {
                    throw new NullReferenceException("The 'paths' array contains a null or empty entry.");
                }

                // Deduplication uses the relative path as given, before it is combined with the
                // streaming assets folder.
                if (tasks.Exists(entry => entry.path.Equals(path)))
                {
                    if (Debug.isDebugBuild)
                        Debug.LogWarningFormat("Encountered a duplicate path entry: {0}", path);

                    continue;
                }

                // Path.Combine returns the second argument unchanged when it is rooted, so an
                // absolute path bypasses the streaming assets folder.
                Uri uri = new Uri(Path.Combine(Application.streamingAssetsPath, path));

                // On Android the path part of the Uri is passed to WWW instead of the full Uri
                // string. Other platforms get AbsoluteUri.
                string absoluteUri = Application.platform == RuntimePlatform.Android ? uri.AbsolutePath : uri.AbsoluteUri;

                var task = new HTTPLoadRequest.Task
                {
                    path = path,
                    www = new WWW(absoluteUri),
                    type = DetermineAssetTypeFromPath(path)
                };

                tasks.Add(task);
            }

            _loadRequests.Add(new HTTPLoadRequest(tasks, group, completedCallback, progressCallback));
            return true;
        }

        /// <summary>
        /// Loads files from disk using a UnityEngine.WWW object. Loads the assets into the group you specify as a parameter.
        /// You can optionally provide a progress callback to individually poll for progress, and you must supply a completed callback
        /// to be called when the assets have been loaded.  If there is an error with one of the assets during the loading process
        /// the value of the Error property of the returned Asset will not be null so be sure to check that value during your implementation.  
        /// </summary>
        /// <param name="paths">An array of string elements, each one pointing to a file on the local disk.</param>
        /// <param name="group">The group you want the assets to be stored in for future access.</param>
        /// <param name="completedCallback">Called when all of the assets are finished loading.</param>
        /// <param name="progressCallback">Called each frame to notify the developer of progress.</param>
        /// <returns>Returns true if the operation was successfully issued, otherwise returns false.</returns>
        /// <exception cref="ArgumentNullException">The paths parameter was null or invalid.</exception>
        /// <exception cref="ArgumentNullException">The completedCallback parameter was null.</exception>
        public bool LoadAssetsFromDisk(string[] paths, AssetGroup group, Action<Asset[]> completedCallback, Action<float> progressCallback = null)
        {
            // An empty array is rejected the same way as null.
            if (paths == null || paths.Length == 0)
                throw new ArgumentNullException("paths");

            if (group == null)
                throw new ArgumentNullException("group");

            if (completedCallback == null)
                throw new ArgumentNullException("completedCallback", "You must supply a callback to be notified for when the assets have finished loading.");

            List<HTTPLoadRequest.Task> tasks = new List<HTTPLoadRequest.Task>();

            foreach (string path in paths)
            {
                // VALIDATE
                if (string.IsNullOrEmpty(path))
                {
                    throw new NullReferenceException("The 'paths' array contains a null or empty entry.");
                }

                if (tasks.Exists(entry => entry.path.Equals(path)))
                {
                    if (Debug.isDebugBuild)
                        Debug.LogWarningFormat("Encountered a duplicate path entry: {0}", path);

                    continue;
                }
               
                var task = new HTTPLoadRequest.Task
                {
                    path = path,
                    www = new WWW(new Uri(path).AbsoluteUri),
                    type = DetermineAssetTypeFromPath(path)
                };

                tasks.Add(task);
            }

            _loadRequests.Add(new HTTPLoadRequest(tasks, group, completedCallback, progressCallback));
            return true;
        }
        
        /// <summary>
        /// Called from the Mediator's Update proceedure.
        /// </summary>
        /// <param name="deltaTime">Real seconds that have elapsed since the last update cycle.</param>
        protected override void OnUpdate(ref float deltaTime)
        {
            // HANDLE PROCESSING OF THE LOAD REQUEST LIST
            for (int i = 0; i < _loadRequests.Count; i++)
            {
                ILoadRequest request = _loadRequests[i];
                request.Evaluate();

                // Progress is reported every frame, including the frame the request completes, and
                // always before the completed callback.
                if (request.ProgressCallback != null)
                {
                    try
                    {
                        request.ProgressCallback(request.Progress);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }

                // Completed requests are removed only after the loop, so the list does not shift
                // while indexes are being used. Each completed callback runs in this loop once
                // before the request is dropped.
                if (request.IsComplete)
                {
                    try
                    {
                        request.CompletedCallback(request.Assets);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            // REMOVE COMPLETED REQUESTS
            if(_loadRequests.Count > 0)
                _loadRequests.RemoveAll(entry => entry.IsComplete);
        }

        /// <summary>
        /// Tries to determine the assetType from the supplied path name based upon the extension.
        /// </summary>
        /// <param name="path">A relative path to the file.</param>
        /// <returns>If the type is not determined, automatically returns the bytearray type.</returns>
        private AssetType DetermineAssetTypeFromPath(string path)
        {
            // FileInfo is used only for its Extension, which includes the leading dot and is empty
            // when there is none.
            FileInfo info = new FileInfo(path);

            AssetType assetType = AssetType.ByteArray;
            // Only the path's extension is lowercased. KnownExtensionTypes entries must already be
            // lowercase with a leading dot to match, for example ".png".
            KnownExtensionType[] extensions = KnownExtensionTypes.ToArray();

            // The first matching entry wins. When nothing matches, the ByteArray default is
            // returned.
            for (int i = 0; i < extensions.Length; i++)
            {
                if (!info.Extension.ToLowerInvariant().Equals(extensions[i].Extension))
                    continue;

                assetType = extensions[i].Type;
                break;
            }
   
            return assetType;
        }

        /// <summary>
        /// Called when an assetGroup has been disposed, we can manually remove it from the group map.
        /// </summary>
        private void OnAssetGroupDisposed(AssetGroup assetGroup)
        {
            // The handler is detached first, so one group cannot trigger removal twice.
            assetGroup.Disposing -= OnAssetGroupDisposed;
            // Removal uses the group's Name, which is the key GetAssetGroup stored it under.
            _groupMap.Remove(assetGroup.Name);
        }
    }
}
