using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Combustion
{
    /// <summary>
    /// Holds assets keyed by path. The group subscribes to each asset's Disposing event so that an
    /// asset disposed on its own drops out of the map.
    /// </summary>
    public sealed class AssetGroup : IAssetContainer, IDisposable
    {
        /// <summary>
        /// Fires when the asset is being disposed.
        /// </summary>
        public event Action<AssetGroup> Disposing;

        /// <summary>
        /// Gets the name of this asset group.
        /// </summary>
        /// <value>The name of the asset group.</value>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Gets a list of assets contained by this group.
        /// </summary>
        /// <value>The list of assets in the asset group.</value>
        public Asset[] Assets
        {
            get
            {
                if (_assetMap.Count == 0)
                {
                    // An empty group returns a new empty array, never null, so callers can
                    // enumerate the result without a null check.
                    return new Asset[]{};
                }

                var assets = new Asset[_assetMap.Count];
                _assetMap.Values.CopyTo(assets, 0);

                return assets;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has already been disposed.
        /// </summary>
        /// <value><b>true</b> if this instance has been disposed; otherwise, <b>false</b>.</value>
        public bool IsDisposed
        {
            get { return _disposed; }
        }

        /// <summary>
        /// Releases all used resources immediately. Call this when you need to ensure the object gets disposed.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // if it's the master group, don't destroy it
            if (_name.Equals("Master"))
            {
                return;
            }

            foreach (var asset in _assetMap.Values)
            {
                // The handler is detached before each asset is disposed. Otherwise
                // OnDisposingAsset would remove entries from _assetMap while this loop is still
                // enumerating it.
                asset.Disposing -= OnDisposingAsset;
                asset.Dispose();
            }

            _assetMap.Clear();

            if (Disposing != null)
            {
                Disposing(this);
            }

            // Listeners are cleared after the single notification, so a second Dispose, which
            // returns early anyway, cannot re-raise the event to them.
            Disposing = null;

            // Runs after the map is cleared, so the assets this group referenced are no longer
            // held here when Unity sweeps unused assets.
            Resources.UnloadUnusedAssets();

            _disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks whether this group contains an asset with the name specified.
        /// </summary>
        /// <param name="path">The path of the asset.</param>
        /// <exception cref="ArgumentNullException">Thrown if no path is provided.</exception>
        /// <returns><b>true</b> if it contains an asset, <b>false</b> otherwise.</returns>
        public bool Contains(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            return _assetMap.ContainsKey(path);
        }

        /// <summary>
        /// Gets an asset from the group with the specified name.
        /// </summary>
        /// <param name="path">The path of the asset.</param>
        /// <returns>An asset with the specified path or null if no asset is found.</returns>
        /// <exception cref="ArgumentNullException">Thrown if no path is specified.</exception>
        public Asset GetAsset(string path)
        {
            Asset asset = null;
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // A missing path leaves asset null, so the method returns null rather than throwing.
            if (!_assetMap.TryGetValue(path, out asset))
            {
            }

            return asset;
        }

        #region INTERNAL

        internal AssetGroup(string name)
        {
            _name = name;
        }

        internal Asset AddAsset(Asset asset)
        {
            if (asset == null)
            {
                throw new ArgumentNullException("asset");
            }

            asset.Disposing += OnDisposingAsset;

            // Dictionary.Add throws ArgumentException on a duplicate path. The handler on the line
            // above is already attached by then.
            _assetMap.Add(asset.Path, asset);
            return asset;
        }

        #endregion

        #region PRIVATE

        private void OnDisposingAsset(Asset asset)
        {
            // If the asset already reports itself disposed, its map entry and subscription are
            // left untouched.
            if (asset.IsDisposed)
            {
                return;
            }

            if (!_assetMap.ContainsKey(asset.Path))
            {
                throw new InvalidOperationException(
                    string.Format("This AssetGroup does not contain any Asset with the path '{0}'.", asset.Path));
            }

            asset.Disposing -= OnDisposingAsset;
            _assetMap.Remove(asset.Path);
        }

        #endregion

        private bool _disposed;
        private string _name;
        private readonly Dictionary<string, Asset> _assetMap = new Dictionary<string, Asset>();
    }
}
