using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Teldelix.Combustion.UI
{
    /// <summary>
    /// The base class for any 'Window' in your game. A <see cref="View"/> is a window that opens and usually shown to a user. Each <see cref="View"/> is attached to a <see cref="Layer"/> (see <see cref="Layer"/> for more information).
    /// </summary>
    /// <remarks>This base class supports 'animating' in and out. This means that you can play some kind of an 'animate in' animation and call <see cref="InputEnabled"/> to false while the window '<see cref="View"/>' is animating in.</remarks>
    public abstract class View : MonoBehaviour
    {
        /// <summary>
        /// Gets or internally sets the <see cref="Layer"/> the <see cref="View"/> is attached to. Once set this cannot be changed.
        /// </summary>
        public Layer Layer { get { return _layer; } internal set { if (_layer == null) { _layer = value; } else { throw new InvalidOperationException(string.Format("Cannot change a layer after it was already set for a view {0}.", gameObject.name)); } } }

        /// <summary>
        /// Gets or sets whether or not a user can interact with this <see cref="View"/>.
        /// </summary>
        public bool InputEnabled { get { return _inputEnabled; } set { _inputEnabled = value; OnEnableInput(_inputEnabled); } }
        /// <summary>
        /// See <see cref="Transform.GetSiblingIndex"/> and <see cref="Transform.SetSiblingIndex"/>.
        /// </summary>
        public int Depth { get { return transform.GetSiblingIndex(); } set { transform.SetSiblingIndex(value); } }
        /// <summary>
        /// Returns the name of the <see cref="GameObject"/> this <see cref="View"/> is attached to.
        /// </summary>
        public string Name { get { return gameObject.name; } }

        /// <summary>
        /// Invoked when this <see cref="View"/> has started and was added to its <see cref="Layer"/>.
        /// </summary>
        public event Action<Layer, View> Added;
        /// <summary>
        /// Invoked when this <see cref="View"/> requests to close.
        /// </summary>
        public event Action<Layer, View> Closed;
        /// <summary>
        /// Invoked when this <see cref="View"/> is done with it's 'animate in' action.
        /// </summary>
        public event Action<Layer, View> AnimatedIn;
        /// <summary>
        /// Invoked when this <see cref="View"/> is done with it's 'animate out' action.
        /// </summary>
        public event Action<Layer, View> AnimatedOut;

        /// <summary>
        /// Set by Layer before Start, or found from the parent transform in Start.
        /// </summary>
        protected Layer _layer;

        /// <summary>
        /// Starts true; AnimateIn and AnimateOut set it to false, and only TriggerAnimatedIn sets
        /// it back to true.
        /// </summary>
        private bool _inputEnabled = true;
        private bool _viewInitialized;

        #region Monobehaviour methods
        private void Awake()
        {
            OnViewAwake();
        }

        /// <summary>
        /// Added fires in Start, the frame after instantiation, so a Layer subscribing right after
        /// Instantiate still receives it.
        /// </summary>
        private void Start()
        {
            if (_layer == null)
            {
                // Fallback for views placed directly in a scene; this needs the parent to hold a
                // Layer, otherwise _layer stays null.
                _layer = transform.parent.GetComponent<Layer>();
            }

            if (Added != null)
            {
                Added(_layer, this);
            }

            OnViewStart();
        }

        /// <summary>
        /// The subclass hook runs before the handlers are cleared, so it can still raise events.
        /// </summary>
        private void OnDestroy()
        {
            OnViewDestroy();

            Added = null;
            Closed = null;
            AnimatedIn = null;
            AnimatedOut = null;
            _layer = null;
        }
        #endregion
        #region protected methods
        /// <summary>
        /// Starts 'initializing' this view. This method will invoke <see cref="OnViewInitialized"/> to start preparing for displaying the <see cref="View"/>.
        /// </summary>
        public void InitializeView()
        {
            _viewInitialized = true;
            OnViewInitialized();
        }

        /// <summary>
        /// Callback for enabling or disabling interactions of this <see cref="View"/>.
        /// </summary>
        /// <param name="enable">If true, a user can interact with the view, if not, the view will be locked from any interactions.</param>
        protected abstract void OnEnableInput(bool enable);

        /// <summary>
        /// Invokes <see cref="Closed"/>.
        /// </summary>
        public void Close()
        {
            if (Closed != null)
            {
                // Layer only raises ViewClosed here; the view is not removed or destroyed.
                Closed(Layer, this);
            }
        }
        #endregion
        #region Animate Methods
        /// <summary>
        /// Starts the 'animate in' action on the <see cref="View"/>.
        /// </summary>
        /// <remarks>This will set <see cref="InputEnabled"/> to false.</remarks>
        public void AnimateIn()
        {
            // Input stays locked until TriggerAnimatedIn; an override of OnAnimateIn that never
            // calls it leaves the view non-interactive.
            InputEnabled = false;
            OnAnimateIn();
        }
        /// <summary>
        /// Starts the 'animate out' action on the <see cref="View"/>.
        /// </summary>
        /// <remarks>This will set <see cref="InputEnabled"/> to false.</remarks>
        public void AnimateOut()
        {
            InputEnabled = false;
            // No call in this class turns input back on after animating out.
            OnAnimateOut();
        }

        /// <summary>
        /// Callback to 'animate in' this <see cref="View"/>. The base implementation immediately invokes <see cref="TriggerAnimatedIn"/>.
        /// </summary>
        /// <remarks>NOTE: this is optional, callback will not be triggered until <see cref="View.AnimateIn"/> is called.</remarks>
        protected virtual void OnAnimateIn()
        {
            TriggerAnimatedIn();
        }

        /// <summary>
        /// Callback to 'animate out' this <see cref="View"/>. The base implementation immediately invokes <see cref="TriggerAnimatedOut"/>.
        /// </summary>
        protected virtual void OnAnimateOut()
        {
            TriggerAnimatedOut();
        }

        /// <summary>
        /// Invokes <see cref="AnimatedIn"/>.
        /// </summary>
        /// <remarks>This should be used in replacement when implemented your own <see cref="OnAnimateIn"/>.</remarks>
        protected void TriggerAnimatedIn()
        {
            // Input is re-enabled before listeners run, so a handler can disable it again.
            InputEnabled = true;
            if (AnimatedIn != null)
            {
                AnimatedIn(_layer, this);
            }
        }

        /// <summary>
        /// Invokes <see cref="AnimatedOut"/>.
        /// </summary>
        /// <remarks>This should be used in replacement when implemented your own <see cref="OnAnimateOut"/>.</remarks>
        protected void TriggerAnimatedOut()
        {
            if (AnimatedOut != null)
            {
                AnimatedOut(_layer, this);
            }
        }
        #endregion
        #region virtual methods
        /// <summary>
        /// Custom method for the derived classes to use in <see cref="MonoBehaviour.Awake"/>.
        /// </summary>
        protected virtual void OnViewAwake()
        {
        }

        /// <summary>
        /// Custom method for the derived classes to use in <see cref="InitializeView"/>.
        /// </summary>
        protected virtual void OnViewInitialized()
        {
        }

        /// <summary>
        /// Custom method for the derived classes to use in <see cref="MonoBehaviour.Start"/>.
        /// </summary>
        protected virtual void OnViewStart()
        {
        }

        /// <summary>
        /// Custom method for the derived classes to use in <see cref="MonoBehaviour.OnDestroy"/>.
        /// </summary>
        protected virtual void OnViewDestroy()
        {
        }
        #endregion
    }
}
