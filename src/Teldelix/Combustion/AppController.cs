/*
 * Runs as the single scene object that ticks every registered manager and timer from Unity's
 * Update, FixedUpdate and LateUpdate callbacks, and forwards application quit and focus
 * notifications to subscribers. Managers are created by RegisterManager, one per exact type
 * tracked in _registeredTypes, and are disposed when the behaviour is destroyed. Timers come from
 * CreateTimer with increasing IDs and leave the list either through RemoveTimer and
 * RemoveAllTimers or by raising their own Disposing event. Update also forces a garbage collection
 * once accumulated frame time reaches ten seconds.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Combustion
{
    public sealed class AppController : SingletonMonoBehaviour<AppController>
    {
        // member variables
        private int _timerIndex;
        /// <summary>
        /// Shared loop counter reused by the destroy, update, fixed-update and late-update loops;
        /// each loop resets it before use.
        /// </summary>
        private int _index;
        private bool _hasStarted;
        /// <summary>
        /// Last frame delta from Update; LateUpdate passes this same value to the managers rather
        /// than reading Time.deltaTime again.
        /// </summary>
        private float _deltaTime;
        private float _fixedDeltaTime;
        /// <summary>
        /// Seconds accumulated since the last forced collection; set back to zero after each
        /// GC.Collect.
        /// </summary>
        private float _gcAccumTime;
        private readonly List<ITimer> _timers = new List<ITimer>();
        private readonly List<BaseManager> _managers = new List<BaseManager>();
        /// <summary>
        /// Mirrors the exact types of the managers in _managers so a type lookup can be answered
        /// without scanning the list.
        /// </summary>
        private readonly HashSet<Type> _registeredTypes = new HashSet<Type>();

        // delegates and events
        public delegate bool ApplicationQuitDelegate();
        /// <summary>
        /// Raised from OnApplicationQuit; with several subscribers only the last handler's return
        /// value is used, and false cancels the quit.
        /// </summary>
        public event ApplicationQuitDelegate QuitRequested;
        public event Action<bool> FocusChanged;

        // constructors
        public AppController() {}

        // interface
        public bool HasStarted { get { return _hasStarted; } }

        // member functions
        private void Awake()
        {

        }
        private void Start()
        {
            _hasStarted = true;
        }
        /// <summary>
        /// Disposes every manager in registration order; the manager list and _registeredTypes are
        /// left as they are.
        /// </summary>
        protected override void OnBehaviourDestroy()
        {
            _index = 0;
            while(_index < _managers.Count)
            {
                _managers[_index].Dispose();
                _index++;
            }
        }
        private void OnApplicationQuit()
        {
            // check if quit is allowed
            bool quitAllowed = true;
            if(QuitRequested != null)
                quitAllowed = QuitRequested();
            // cancel application quit
            if(!quitAllowed)
                UnityEngine.Application.CancelQuit();
        }
        private void OnApplicationFocus(bool hasFocus)
        {
            if(FocusChanged != null)
                FocusChanged(hasFocus);
        }
        private void Update()
        {
            // Timers receive this value by ref before the managers do, so any change a timer makes
            // to it is what the managers then see in this frame and in LateUpdate.
            _deltaTime = UnityEngine.Time.deltaTime;
            // Example: at 60 frames per second each frame adds about 0.0167, so the collection
            // below runs roughly every 600 frames.
            _gcAccumTime += _deltaTime;

            // update timers
            for(_index = 0; _index < _timers.Count; ++_index)
                _timers[_index].Update(ref _deltaTime);
            // update managers
            for(_index = 0; _index < _managers.Count; ++_index)
                _managers[_index].Update(ref _deltaTime);
            // run garbage collector every 10 seconds
            if(_gcAccumTime >= 10.0f)
            {
                GC.Collect();
                _gcAccumTime = 0.0f;
            }
        }
        private void FixedUpdate()
        {
            _fixedDeltaTime = UnityEngine.Time.fixedDeltaTime;

            for(_index = 0; _index < _managers.Count; ++_index)
                _managers[_index].FixedUpdate(ref _fixedDeltaTime);
        }
        private void LateUpdate()
        {
            for(_index = 0; _index < _managers.Count; ++_index)
                _managers[_index].LateUpdate(ref _deltaTime);
        }
        /// <summary>
        /// Handler for a timer's own Disposing event: it detaches itself and drops the timer from
        /// the list, and a null timer is ignored.
        /// </summary>
        private void OnTimerDisposed(ITimer timer)
        {
            if(timer != null)
            {
                timer.Disposing -= OnTimerDisposed;
                _timers.Remove(timer);
            }
        }
        public bool ContainsManager<TManager>() where TManager : BaseManager
        {
            var type = typeof(TManager);
            return _registeredTypes.Contains(type);
        }
        public TManager GetManager<TManager>() where TManager : BaseManager
        {
            // manager does not exist
            if(!ContainsManager<TManager>())
                return null;
            // Returns the first manager in registration order that is a TManager; ContainsManager
            // has already confirmed the exact type is registered.
            return _managers.Find(match => match is TManager) as TManager;
        }
        /// <summary>
        /// Returns null without creating anything when the exact type is already registered;
        /// otherwise the new manager is appended, so each frame it is updated after all earlier
        /// ones.
        /// </summary>
        public TManager RegisterManager<TManager>() where TManager : BaseManager, new()
        {
            var type = typeof(TManager);
            // cannot add an existing manager
            if (_registeredTypes.Contains(type))
                return null;
            _registeredTypes.Add(type);
            // create our manager
            var manager = new TManager();
            _managers.Add(manager);
            return manager;
        }
        public bool RemoveManager<TManager>() where TManager : BaseManager
        {
            var type = typeof(TManager);
            // cannot find a manager by that name
            if(!_registeredTypes.Contains(type))
                return false;
            // remove manager registration
            var manager = _managers.Find(match => match.GetType() == type);
            // Disposes the manager before removing it from both collections; the returned value
            // comes from removing the type from _registeredTypes.
            manager.Dispose();
            _managers.Remove(manager);
            return _registeredTypes.Remove(type);
        }

        // timer management
        public ITimer CreateTimer(Timer type)
        {
            ITimer timer = null;
            switch(type)
            {
                case Timer.LapTimer:
                    // The post-increment hands out 0, 1, 2 and so on across both timer kinds, and
                    // the counter only grows, so IDs are not reused within this controller.
                    timer = new LapTimer(_timerIndex++);
                    break;
                case Timer.CountdownTimer:
                    timer = new CountdownTimer(_timerIndex++);
                    break;
            }
            // An unrecognized Timer value leaves timer null, so nothing is subscribed or stored
            // and null is returned.
            if (timer != null)
            {
                timer.Disposing += OnTimerDisposed;
                _timers.Add(timer);
            }
            return timer;
        }
        public ITimer GetTimer(int timerId)
        {
            // no timers created
            if (_timers.Count == 0)
                return null;
            // List.Find returns null when no timer has the ID.
            return _timers.Find(t => t.ID == timerId);
        }
        public bool RemoveTimer(int timerId)
        {
            // no timers created
            if(_timers.Count == 0)
                return false;
            // get timer by timerId
            var timer = _timers.Find(t => t.ID == timerId);
            // timer does not exist
            if (timer == null)
                return false;
            // remove timer from manager
            timer.Disposing -= OnTimerDisposed;
            // The handler was detached just above, so disposing does not call OnTimerDisposed and
            // the removal happens here instead.
            timer.Dispose();
            return _timers.Remove(timer);
        }
        public void RemoveAllTimers()
        {
            for (var i = 0; i < _timers.Count; ++i)
            {
                var timer = _timers[i];
                // Detaching before Dispose keeps OnTimerDisposed from removing items from _timers
                // while this loop indexes it, which would skip entries.
                timer.Disposing -= OnTimerDisposed;
                timer.Dispose();
            }
            _timers.Clear();
        }
    }
}
