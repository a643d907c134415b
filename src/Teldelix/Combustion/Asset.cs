using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Teldelix.Combustion
{
    /// <summary>
    /// Resource wrapper object that maintains and destroys
    /// object references when it's lifetime has expired
    /// </summary>
    public class Asset : IDisposable
    {
        // object member variables
        protected object _asset;
        private bool _disposed;
        /// <summary>
        /// Important to note that this is a private
        /// version of the full true path. This is
        /// stored for identification when sent back
        /// from the ResourceManager. This should not
        /// be used or mistaken for directly accessing
        /// or modifying files.
        /// </summary>
        private string _path;
        private bool _shouldDestroy;

        // object constructors
        internal Asset(string path, object asset)
        {
            _path = path;
            _asset = asset;
        }
        // object events
        public event Action<Asset> Disposing;
        // object interface
        public string Path { get { return _path; } }
        public object Data
        {
            get
            {
                if (_disposed)
                    return null;
                return _asset;
            }
        }
        internal bool ShouldDestroy
        {
            get { return _shouldDestroy; }
            set { _shouldDestroy = value; }
        }
        public bool IsDisposed { get { return _disposed; } }
        /// <summary>
        /// Runs OnDispose and raises Disposing only once. Data returns null after that.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            // notify derived implementation and observers
            OnDispose();
            if (Disposing != null)
                Disposing(this);
            // unload asset
            _asset = null;
            _disposed = true;
            Disposing = null;
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// For a GameObject asset, any type other than GameObject is looked up as a component on
        /// that GameObject.
        /// </summary>
        public TObject CastTo<TObject>() where TObject: class
        {
            if (_disposed)
                return null;
            TObject castedObject;
            var gameObj = _asset as GameObject;
            if (gameObj == null)
                castedObject = _asset as TObject;
            else
            {
                if (typeof(TObject) == typeof(GameObject))
                    castedObject = gameObj as TObject;
                else
                    castedObject = gameObj.GetComponent<TObject>();
            }
            return castedObject;
        }
        /// <summary>
        /// When ShouldDestroy is set the object is destroyed; otherwise it is unloaded through
        /// Resources.UnloadAsset.
        /// </summary>
        protected virtual void OnDispose()
        {
            // cast to an object we can work with
            var obj = _asset as Object;
            // not a valid object!
            if(obj == null)
                return;
            // unload without resources
            if (_shouldDestroy)
                Object.Destroy(obj);
            else
                Resources.UnloadAsset(obj);
        }
    }
}
