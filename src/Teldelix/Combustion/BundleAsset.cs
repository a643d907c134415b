using System;
using System.Collections;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using UnityEngine;

namespace Teldelix.Combustion
{
    /// <summary>
    /// Wraps an AssetBundle. A bundle that contains scenes only lists its scene paths and rejects
    /// asset loads. Any other bundle runs a per-frame coroutine that services queued async load
    /// requests.
    /// </summary>
    public sealed class BundleAsset : Asset
    {
        /// <summary>
        /// Delegate type to handle when a single asset has completed loading.
        /// </summary>
        public delegate void LoadAssetCompleteHandler(Asset asset);

        /// <summary>
        /// Delegate type to handle when loading has completed of multiple assets loaded via a bundle.
        /// </summary>
        public delegate void LoadAssetListCompleteHandler(Asset[] asset);

        /// <summary>
        /// Delegate type handling load progress.
        /// </summary>
        public delegate void LoadProgressHandler(float progress);

        /// <summary>
        /// Gets a list of assets. This will only return loaded assets. If you disposed an asset or if this is an AssetBundle
        /// containing scenes, a zero-count deck will always be returned.
        /// </summary>
        /// <value>The deck of loaded assets.</value>
        public Asset[] Assets
        {
            get
            {
                // Scene bundles and disposed bundles always report no assets, even if _assetMap
                // still holds entries.
                if (_isScenesBundle || IsDisposed || _assetMap.Count == 0)
                {
                    return new Asset[] {};
                }

                var assets = new Asset[_assetMap.Count];
                _assetMap.Values.CopyTo(assets, 0);

                return assets;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is an asset bundle that only contains scenes.
        /// </summary>
        public bool IsScenesBundle
        {
            get { return _isScenesBundle; }
        }

        /// <summary>
        /// Gets an array of asset/scene names contained in the bundle.
        /// </summary>
        /// <value>An array of asset names.</value>
        public string[] Names
        {
            get
            {
                if (IsDisposed)
                {
                    return new string[] {};
                }

                // This returns the internal array itself, so a caller that writes into it changes
                // the names this instance reports.
                return _assetNames;
            }
        }

        /// <summary>
        /// Releases all resources associated with the asset.
        /// </summary>
        protected override void OnDispose()
        {
            _assetMap.Clear();
            _assetNames = null;

            if (_loadingHandler != null)
            {
                // The polling coroutine is stopped first, so OnLoadAssets cannot run against a
                // bundle that has been unloaded. Scene bundles never start one, so _loadingHandler
                // is null for them.
                CoroutineUtils.Instance.StopNonBehaviour(_loadingHandler);
                _loadingHandler = null;
            }

            var bundle = _asset as AssetBundle;
            // Unload(true) also destroys objects already loaded from the bundle, including ones
            // wrapped in Asset instances handed to callers.
            bundle.Unload(true);
        }

        /// <summary>
        /// Loads a single asset by name from the asset bundle. When the loading has completed, the <b>completedCallback</b>
        /// delegate will be invoked.
        /// </summary>
        /// <param name="assetPath">The asset name.</param>
        /// <param name="completedCallback">A callback invoked when loading has completed.</param>
        /// <param name="progressCallback">An optional callback delegate representing the load progress.</param>
        /// <returns><b>true</b> if there isn't a completion issue, otherwise <b>false</b>.</returns>
        /// <exception cref="InvalidOperationException">The BundleAsset was already disposed.</exception>
        /// <exception cref="InvalidOperationException">If this is an AssetBundle instance that contains scenes.</exception>
        /// <exception cref="ArgumentNullException">If name is not specified.</exception>
        /// <exception cref="ArgumentNullException">If no completedCallback is specified.</exception>
        public bool LoadAsset(
            string assetPath,
            LoadAssetCompleteHandler completedCallback,
            LoadProgressHandler progressCallback = null)
        {
            if (IsDisposed)
            {
                throw new InvalidOperationException(
                    "You cannot load an asset from a disposed BundleAsset object.");
            }

            if (_isScenesBundle)
            {
                throw new InvalidOperationException(
                    "You cannot load an asset from a BundleAsset that contains scenes.");
            }

            if (string.IsNullOrEmpty(assetPath))
            {
                throw new ArgumentNullException("name");
            }

            if (completedCallback == null)
            {
                throw new ArgumentNullException("completedCallback");
            }

            // An asset loaded earlier is returned synchronously through the callback, without
            // starting a new async load.
            if (_assetMap.ContainsKey(assetPath))
            {
                completedCallback(_assetMap[assetPath]);
                return true;
            }

            var bundle = _asset as AssetBundle;
            if (!bundle.Contains(assetPath))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogErrorFormat(
                        "The BundleAsset '{0}' does not contain an asset with the path '{1}'.",
                        Path,
                        assetPath);
                }

                // On a missing path the callback still runs, with null, before the method returns
                // false, so callers always get a callback.
                completedCallback(null);
                return false;
            }

            var loadRequest = new LoadRequest
            {
                assetPath = assetPath,
                operation = bundle.LoadAssetAsync(assetPath),
                completedCallback = completedCallback,
                progressCallback = progressCallback,
                singleAsset = true
            };

            _loadRequests.Add(loadRequest);
            return true;
        }

        internal BundleAsset(string path, UnityEngine.Object asset)
            :
            base(path, asset)
        {
            var bundle = asset as AssetBundle;
            // Scene paths are checked first. Any non-empty result marks the whole bundle as a
            // scene bundle, and then GetAllAssetNames is never read.
            _assetNames = bundle.GetAllScenePaths();

            if (_assetNames != null && _assetNames.Length > 0)
            {
                _isScenesBundle = true;
            }
            else
            {
                _assetNames = bundle.GetAllAssetNames();
                _isScenesBundle = false;

                // The coroutine starts once per non-scene bundle. It returns true on every tick,
                // which appears to keep it running until OnDispose stops it.
                _loadingHandler = CoroutineUtils.Instance.StartNonBehaviour(OnLoadAssets);
            }
        }

        /// <summary>
        /// Loads all assets from the asset bundle. When the loading has completed, the <b>completedCallback</b>
        /// delegate will be invoked.
        /// </summary>
        /// <param name="completedCallback">A callback invoked when loading has completed.</param>
        /// <param name="progressCallback">An optional callback delegate representing the load progress.</param>
        /// <returns><b>true</b> if there isn't a completion issue, otherwise <b>false</b>.</returns>
        /// <exception cref="InvalidOperationException">The BundleAsset was already disposed.</exception>
        /// <exception cref="InvalidOperationException">If this is an AssetBundle instance that contains scenes.</exception>
        public bool LoadAllAssets(LoadAssetListCompleteHandler completedCallback, LoadProgressHandler progressCallback = null)
        {
            if (IsDisposed)
            {
                throw new InvalidOperationException(
                    "You cannot load an asset from a disposed BundleAsset object.");
            }

            if (_isScenesBundle)
            {
                throw new InvalidOperationException(
                    "You cannot load an asset from a BundleAsset that contains scenes.");
            }

            if (completedCallback == null)
            {
                throw new ArgumentNullException("completedCallback");
            }

            var bundle = _asset as AssetBundle;
            var loadRequest = new LoadRequest
            {
                operation = bundle.LoadAllAssetsAsync(),
                completedCallback = completedCallback,
                progressCallback = progressCallback
            };

            _loadRequests.Add(loadRequest);

            return true;
        }

        /// <summary>
        /// Loads all assets of the specified type from the asset bundle. When the loading has completed, the
        /// <b>completedCallback</b> delegate will be invoked.
        /// </summary>
        /// <typeparam name="TAsset">The type of asset to load.</typeparam>
        /// <param name="completedCallback">A callback invoked when loading has completed.</param>
        /// <param name="progressCallback">An optional callback delegate representing the load progress.</param>
        /// <returns><b>true</b> if there isn't a completion issue, otherwise <b>false</b>.</returns>
        /// <exception cref="InvalidOperationException">If the BundleAsset was already disposed.</exception>
        /// <exception cref="InvalidOperationException">If this is an AssetBundle instance that contains scenes.</exception>
        public bool LoadAllAssets<TAsset>(LoadAssetListCompleteHandler completedCallback, LoadProgressHandler progressCallback = null)
        {
            if (IsDisposed)
            {
                throw new InvalidOperationException(
                    "You cannot load an asset from a disposed BundleAsset object.");
            }

            if (_isScenesBundle)
            {
                throw new InvalidOperationException(
                    "You cannot load an asset from a BundleAsset that contains scenes.");
            }

            if (completedCallback == null)
            {
                throw new ArgumentNullException("completedCallback");
            }

            var bundle = _asset as AssetBundle;
            var loadRequest = new LoadRequest
            {
                operation = bundle.LoadAllAssetsAsync<TAsset>(),
                completedCallback = completedCallback,
                progressCallback = progressCallback
            };

            _loadRequests.Add(loadRequest);
            return true;
        }

        private bool OnLoadAssets(float deltaTime)
        {
            if (_loadRequests.Count == 0)
            {
                // With nothing queued, the coroutine idles but keeps running.
                return true;
            }

            for (var i = 0; i < _loadRequests.Count; i++)
            {
                var request = _loadRequests[i];

                if (request.progressCallback != null)
                {
                    // progressCallback is null when no progress handler was passed, so the call
                    // is skipped.
                    request.progressCallback(request.operation.progress);
                }

                if (request.operation.isDone)
                {
                    // it's complete
                    if (request.singleAsset)
                    {
                        Asset asset = null;
                        // An asset already in the map (loaded earlier by this path) is kept.
                        if (request.operation.asset != null && !_assetMap.TryGetValue(request.assetPath, out asset))
                        {
                            asset = new Asset(request.assetPath, request.operation.asset);
                            asset.Disposing += this.OnDisposingAsset;
                            _assetMap.Add(request.assetPath, asset);
                        }

                        if (request.completedCallback != null)
                        {
                            var callback = request.completedCallback as LoadAssetCompleteHandler;
                            callback(asset);
                        }
                    }
                    else
                    {
                        var assets = new Asset[request.operation.allAssets.Length];

                        for (var j = 0; j < assets.Length; j++)
                        {
                            // Bulk-loaded assets are keyed by the object's name, not the bundle
                            // path, so a later LoadAsset by path will not find them in the map.
                            // An asset already in the map under that name is kept.
                            if (_assetMap.TryGetValue(request.operation.allAssets[j].name, out assets[j]))
                            {
                                continue;
                            }

                            assets[j] = new Asset(request.operation.allAssets[j].name,
                                request.operation.allAssets[j]);

                            assets[j].Disposing += this.OnDisposingAsset;
                            _assetMap.Add(assets[j].Path, assets[j]);
                        }

                        if (request.completedCallback != null)
                        {
                            var callback = request.completedCallback as LoadAssetListCompleteHandler;
                            callback(assets);
                        }
                    }
                }
            }

            // Finished requests are removed only after the loop, so indices stay valid while
            // callbacks run.
            _loadRequests.RemoveAll(entry => entry.operation.isDone);
            return true;
        }

        private void OnDisposingAsset(Asset asset)
        {
            if (asset == null)
            {
                throw new ArgumentNullException("asset");
            }

            asset.Disposing -= OnDisposingAsset;
            _assetMap.Remove(asset.Path);
        }

        #region PRIVATE

        private struct LoadRequest
        {
            public string assetPath;
            public UnityEngine.AssetBundleRequest operation;
            public Delegate completedCallback;
            public LoadProgressHandler progressCallback;
            public bool singleAsset;
        }

        private bool _isScenesBundle;
        private string[] _assetNames;
        private IEnumerator _loadingHandler;
        private readonly Dictionary<string, Asset> _assetMap = new Dictionary<string, Asset>();
        private readonly List<LoadRequest> _loadRequests = new List<LoadRequest>();

        #endregion
    }
}
