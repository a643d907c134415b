using UnityEngine;

namespace Teldelix.Combustion.Utilities
{
    /// <summary>
    /// Finds an existing T or creates one, and keeps it across scene loads.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get
            {
                // Once the current instance has been destroyed this returns null for the rest of the run,
                // so late callers do not create a new object during shutdown.
                if (_applicationIsQuitting)
                {
                    return null;
                }

                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (T)FindObjectOfType(typeof(T));

                        if (_instance == null)
                        {
                            //create a game object and attach an instance component to it
                            var gameObject = new GameObject();
                            _instance = gameObject.AddComponent<T>();
                            gameObject.name = typeof(T).Name;
                        }

                        // Applied to objects that were found as well, so a scene object becomes
                        // persistent too.
                        DontDestroyOnLoad(_instance.gameObject);
                    }

                    return _instance;
                }
            }
        }

        //singleton functionality
        void Awake()
        {
            lock (_lock)
            {
                //we already have an instance and the instance is not us
                if (_instance != null && _instance != this)
                {
                    // The duplicate is destroyed, but OnBehaviourAwake below still runs on it.
                    Destroy(gameObject);
                }

                OnBehaviourAwake();
            }
        }

        void OnDestroy()
        {
            lock (_lock)
            {
                // Set only when the current instance is destroyed; a duplicate or one removed
                // through Unload leaves Instance working.
                if (_instance == this)
                {
                    _applicationIsQuitting = true;
                }
                OnBehaviourDestroy();
            }
        }

        public static void Unload()
        {
            lock (_lock)
            {
                if (_instance != null)
                {
                    Destroy(_instance.gameObject);
                    _instance = null;
                }
            }
        }

        protected virtual void OnBehaviourAwake() { }
        protected virtual void OnBehaviourDestroy() { }

        private static T _instance;
        private static object _lock = new object();
        private static bool _applicationIsQuitting = false;
    }
}
