using UnityEngine;
using System.Collections.Generic;
using Teldelix.Combustion.Extensions;
// ReSharper disable UnusedMember.Local

namespace Teldelix.Combustion.Collections
{
    /// <summary>
    ///   A finite pool of <see cref="GameObject"/> instances that only uses memory when instances are "checked-out" (or "active"). 
    ///   The terms "checked-out" and "active" are synonyms.  This implementation does not expand it's ownership after it has reached capacity.
    /// </summary>
    public sealed class GameObjectPool : MonoBehaviour
    {
        [HideInInspector] [SerializeField] private GameObject _prefab;
        [HideInInspector] [SerializeField] private bool _dontDestroyOnLoad;
        [HideInInspector] [SerializeField] private int _capacity = 5;

        /// <summary>
        /// Tracks only instances handed out by GetObject, GetObjects or the grow paths;
        /// ReturnObject rejects anything not listed here.
        /// </summary>
        [System.NonSerialized] private readonly List<GameObject> _activePool = new List<GameObject>(16);
        /// <summary>
        /// Idle instances, kept inactive. Handouts take from index 0 and returns append at the end,
        /// so the oldest returned instance is reused first.
        /// </summary>
        [System.NonSerialized] private readonly List<GameObject> _waitingPool = new List<GameObject>(16);

        public int Capacity
        {
            get { return _capacity; }
            set
            {
                // Once Start has filled the pool, or any instance has been handed out, the size is
                // fixed. Negative values are clamped to zero.
                if (_activePool.Count > 0 || _waitingPool.Count > 0)
                {
                    throw new System.InvalidOperationException("You cannot change the size of the GameObjectPool after is has already been initialized.");
                }

                _capacity = Mathf.Max(0, value);
            }
        }

        public int ActiveCount { get { return _activePool.Count; } }
        public int TotalSize { get { return _activePool.Count + _waitingPool.Count; } }

        public GameObject Prefab
        {
            get { return _prefab; }
            set
            {
                // The prefab can be assigned only once. Start pre-instantiates from it, so
                // changing it later would leave mixed instances in the pool.
                if (_prefab != null)
                {
                    throw new System.InvalidOperationException("You cannot reassign the Prefab for this GameObjectPool after it has already been assigned.");
                }

                _prefab = value;
            }
        }

        public bool DontDestroyOnSceneLoad
        {
            get { return _dontDestroyOnLoad; }
            set { _dontDestroyOnLoad = value; }
        }

        #region Unity Events

        /// <summary>
        /// Pre-instantiates the full capacity at startup, so memory is used up front rather than on
        /// checkout. A pool with zero capacity or no prefab starts empty.
        /// </summary>
        private void Start()
        {
            if (_dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }

            if (_capacity > 0 && _prefab != null)
            {
                for (var i = 0; i < _capacity; ++i)
                {
                    // Each instance is parented under this pool, so the whole pool moves with this
                    // object and is destroyed with it.
                    var obj = this.CreateChild(_prefab);
                    obj.SetActive(false);
                    _waitingPool.Add(obj);
                }
            }
        }

        /// <summary>
        /// Destroys both idle and handed-out instances, so callers must not keep references to
        /// pooled objects after the pool is gone.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var obj in _waitingPool)
            {
                DestroyImmediate(obj);
            }

            foreach (var obj in _activePool)
            {
                DestroyImmediate(obj);
            }
        }

        #endregion

        /// <summary>
        ///   Attempts to pull an item from the object pool.  If one is not available return <c>null</c> 
        /// </summary>
        /// <param name="grow">Whether to allow the pool to instantiate a new instance if one is not aavailable</param>
        /// <returns>A valid instance or <c>null</c> if none available</returns>
        public GameObject GetObject(bool grow = false)
        {
            GameObject obj = null;
            if (_waitingPool.Count > 0)
            {
                obj = _waitingPool[0];
                _waitingPool.RemoveAt(0);
                obj.SetActive(true);
                _activePool.Add(obj);
            }
            else if (grow)
            {
                obj = this.CreateChild(_prefab);
                _activePool.Add(obj);
                // Growing raises the capacity by one per new instance, so a later ReturnObject
                // puts it into the idle list like any other.
                ++_capacity;
            }

            return obj;
        }

        /// <summary>
        ///   Returns an array of <see cref="GameObject"/>s the requested size
        /// </summary>
        /// <param name="count">Amount of objects requested</param>
        /// <param name="grow">Allow the pool to grow if it is not sized to accomodate <c>count</c></param>
        /// <returns>An array of <see cref="GameObject"/>s</returns>
        public GameObject[] GetObjects(int count, bool grow = false)
        {
            if (count < 0)
            {
                throw new System.ArgumentException("Cannot give an array of GameObjects from a negative count.", "count");
            }

            if (count == 0)
            {
                // Zero count returns null rather than an empty array, so callers must check for
                // null.
                return null;
            }

            // Without grow, the result can be shorter than count. For example, asking for 5 with 3
            // idle returns an array of 3.
            if (_waitingPool.Count < count && grow)
            {
                // create the objects
                var difference = count - _waitingPool.Count;
                for (int i = 0; i < difference; ++i)
                {
                    var obj = this.CreateChild(_prefab);
                    obj.SetActive(false);
                    _waitingPool.Add(obj);
                }

                // Capacity rises by the shortfall. For example, count 5 with 2 idle creates 3 and
                // adds 3 to capacity.
                _capacity += difference;
            }

            var objects = new GameObject[Mathf.Min(count, _waitingPool.Count)];
            for (var i = 0; i < objects.Length; ++i)
            {
                objects[i] = _waitingPool[i];
                objects[i].SetActive(true);
            }
            _activePool.AddRange(objects);
            // Removal happens after the copy, because the array was filled from the front of the
            // idle list.
            _waitingPool.RemoveRange(0, objects.Length);

            return objects;
        }

        /// <summary>
        ///   Takes a given <see cref="GameObject"/> and returns it to the pool.
        /// </summary>
        /// <param name="obj"><see cref="GameObject"/> instance to return</param>
        public void ReturnObject(GameObject obj)
        {
            if (obj == null)
            {
                throw new System.ArgumentNullException("obj");
            }

            // Contains is a linear scan, so each return costs O(active count).
            if (!_activePool.Contains(obj))
            {
                throw new System.ArgumentException("The given GameObject is not an active member of this pool.", "obj");
            }

            obj.gameObject.SetActive(false);
            _activePool.Remove(obj);
            _waitingPool.Add(obj);
        }

        public void ReturnAllActiveObjects()
        {
            // Every active instance is deactivated before the lists are merged, so no idle
            // instance is ever left active.
            for (var i = 0; i < _activePool.Count; ++i )
            {
                _activePool[i].SetActive(false);
            }

            _waitingPool.AddRange(_activePool);
            _activePool.Clear();
        }
    }
}
