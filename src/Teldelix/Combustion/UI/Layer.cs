using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Teldelix.Combustion.UI
{
    /// <summary>
    /// A container for a group of <see cref="View"/>s.
    /// </summary>
    public class Layer : MonoBehaviour
    {
        /// <summary>
        /// Gets or internally sets the canvas the <see cref="Layer"/> is attached to. Once set this cannot be changed.
        /// </summary>
        public Canvas Canvas { get { return _canvas; } internal set { if (_canvas == null) { _canvas = value; } else { throw new InvalidOperationException(string.Format("Cannot change a canvas after it was already set for a layer '{0}'", gameObject.name)); } } }
        /// <summary>
        /// See <see cref="Transform.GetSiblingIndex"/> and <see cref="Transform.SetSiblingIndex"/>.
        /// </summary>
        public int Depth { get { return transform.GetSiblingIndex(); } set { transform.SetSiblingIndex(value); } }
        /// <summary>
        /// Returns the number of <see cref="View"/>s held within this <see cref="Layer"/>.
        /// </summary>
        public int ViewCount { get { return _views.Count; } }
        /// <summary>
        /// Returns the name of the <see cref="GameObject"/> this <see cref="Layer"/> is attached to.
        /// </summary>
        public string Name { get { return gameObject.name; } }

        /// <summary>
        /// Invoked when a <see cref="View"/> is added to the layer.
        /// </summary>
        public event Action<Layer, View> ViewAdded;
        /// <summary>
        /// Invoked when a <see cref="View"/> requests to close.
        /// </summary>
        public event Action<Layer, View> ViewClosed;
        /// <summary>
        /// Invoked when a <see cref="View"/> has animated in.
        /// </summary>
        public event Action<Layer, View> ViewAnimatedIn;
        /// <summary>
        /// Invoked when a <see cref="View"/> has animated out.
        /// </summary>
        public event Action<Layer, View> ViewAnimatedOut;

        protected Canvas _canvas;
        /// <summary>
        /// Keyed by GameObject name, so two views in one layer can never share a name; lookups,
        /// removal and the duplicate checks all rely on this.
        /// </summary>
        protected readonly Dictionary<string, View> _views = new Dictionary<string, View>();

        /// <summary>
        /// Collects views already placed under the layer in the prefab. Only direct children are
        /// scanned, so a View nested deeper is never registered.
        /// </summary>
        private void Awake()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                View view = child.GetComponent<View>();

                if (view != null)
                {
                    // A repeated child name would make Dictionary.Add throw anyway; checking first
                    // gives a message that names both the view and the layer.
                    if (_views.ContainsKey(view.gameObject.name))
                    {
                        throw new InvalidOperationException(string.Format("A duplicate view '{0}' was found while parsing a layer prefab, please make sure there are no duplicate views in a layer '{1}'.", view.gameObject.name, gameObject.name));
                    }

                    view.Added += OnViewAdded;
                    view.Closed += OnViewClosed;
                    view.AnimatedIn += OnViewAnimatedIn;
                    view.AnimatedOut += OnViewAnimatedOut;

                    // Views made by AddView already have their Layer set; the Layer setter throws
                    // on a second assignment, so it is only set when still empty.
                    if (view.Layer == null)
                    {
                        view.Layer = this;
                    }

                    _views.Add(view.gameObject.name, view);
                }
            }
        }

        /// <summary>
        /// Falls back to the parent's Canvas when none was assigned. This assumes the layer sits
        /// directly under the canvas; with no parent, transform.parent is null and this throws.
        /// </summary>
        private void Start()
        {
            if (_canvas == null)
            {
                _canvas = transform.parent.GetComponent<Canvas>();
            }
        }

        /// <summary>
        /// Dropping the subscribers lets listeners on other objects be collected once the layer is
        /// gone.
        /// </summary>
        private void OnDestroy()
        {
            _canvas = null;
            _views.Clear();
            ViewAdded = null;
            ViewClosed = null;
            ViewAnimatedIn = null;
            ViewAnimatedOut = null;
        }

        /// <summary>
        /// Instantiates <paramref name="prefab"/> and adds the copy as a child to this <see cref="Layer"/>.
        /// </summary>
        /// <typeparam name="T">Must be <see cref="View"/>.</typeparam>
        /// <param name="prefab">The <see cref="View"/> to add to this <see cref="Layer"/>.</param>
        /// <param name="animateIn">Whether or not the <see cref="View"/> should play its 'animate in' action.</param>
        /// <param name="nameOverride">An optional name to use for the instantiated prefab.</param>
        /// <returns>A <see cref="View"/>.</returns>
        /// <remarks>If there is a <see cref="View"/> with the same name in this <see cref="Layer"/>, then instead of adding <paramref name="prefab"/>, it will return the <see cref="View"/> that already exists.</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="prefab"/> is null.</exception>
        public T AddView<T>(T prefab, bool animateIn = false, string nameOverride = "") where T : View
        {
            T instance = null;

            if (prefab == null)
            {
                throw new ArgumentNullException("prefab");
            }

            // If the name exists and no distinct override is given, the existing view is returned
            // and the prefab is not instantiated. With an override equal to an existing name, the
            // later _views.Add throws.
            if (_views.ContainsKey(prefab.name))
            {
                if (string.IsNullOrEmpty(nameOverride) || nameOverride == prefab.name)
                {
                    // The cast yields null when the stored view is not of type T, even though a
                    // view with that name exists.
                    instance = _views[prefab.name] as T;
                    return instance;
                }
            }

            instance = Object.Instantiate(prefab);
            // worldPositionStays is false so the view keeps its prefab layout relative to the
            // layer instead of its world position.
            instance.transform.SetParent(transform, false);
            // Set before InitializeView so the view already knows its layer while initializing.
            instance.Layer = this;

            if (string.IsNullOrEmpty(nameOverride))
            {
                // Instantiate appends "(Clone)" to the name; resetting it keeps the dictionary key
                // equal to the prefab name that the lookup above uses.
                instance.name = prefab.name;
            }
            else
            {
                instance.name = nameOverride;
            }

            // Subscribed before InitializeView and AnimateIn so events raised during those calls
            // still reach the layer's events.
            instance.Added += OnViewAdded;
            instance.Closed += OnViewClosed;
            instance.AnimatedIn += OnViewAnimatedIn;
            instance.AnimatedOut += OnViewAnimatedOut;

            instance.InitializeView();

            _views.Add(instance.name, instance);

            if (animateIn)
            {
                instance.AnimateIn();
            }

            return instance;
        }

        /// <summary>
        /// Removes all the views held within this <see cref="Layer"/>.
        /// </summary>
        public void RemoveAllViews()
        {
            // Destroy is deferred to the end of the frame, so the views stay valid while the loop
            // runs; the dictionary is cleared only after the loop.
            foreach (View view in _views.Values)
            {
                view.Added -= OnViewAdded;
                view.Closed -= OnViewClosed;
                view.AnimatedIn -= OnViewAnimatedIn;
                view.AnimatedOut -= OnViewAnimatedOut;

                Destroy(view.gameObject);
            }
            _views.Clear();
        }

        /// <summary>
        /// Removes the <see cref="View"/> with the name <paramref name="viewName"/> from this <see cref="Layer"/>.
        /// </summary>
        /// <param name="viewName">The <see cref="View"/> with this name will be removed from this <see cref="Layer"/> if it exists.</param>
        /// <param name="animateOut">Whether or not the <see cref="View"/> should play its 'animate out' action.</param>
        /// <returns>True if the <see cref="View"/> existed and was successfully removed, false if the <see cref="View"/> did not exist.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="viewName"/> is null or empty.</exception>
        public bool RemoveView(string viewName, bool animateOut = false)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                throw new ArgumentNullException("viewName");
            }

            View view;

            if (_views.TryGetValue(viewName, out view))
            {
                if (animateOut)
                {
                    // The handler is added before AnimateOut starts, as the base OnAnimateOut
                    // raises AnimatedOut synchronously.
                    view.AnimatedOut += RemoveViewInternal;
                    view.AnimateOut();
                }
                else
                {
                    // Passes the view's own Layer, which RemoveViewInternal does not read.
                    RemoveViewInternal(view.Layer, view);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a <see cref="View"/> from this <see cref="Layer"/> with the name <paramref name="viewName"/>.
        /// </summary>
        /// <param name="viewName">Retrieves the <see cref="View"/> with this name from this <see cref="Layer"/> if it exists.</param>
        /// <returns>A <see cref="View"/> if it exists, null otherwise.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="viewName"/> is null or empty.</exception>
        public View GetView(string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
            {
                throw new ArgumentNullException("viewName");
            }

            View view;
            if (_views.TryGetValue(viewName, out view))
            {
                return view;
            }

            return null;
        }

        /// <summary>
        /// Invokes <see cref="ViewAdded"/>.
        /// </summary>
        /// <param name="layer">The <see cref="Layer"/> that had it's view added to.</param>
        /// <param name="view">The <see cref="View"/> that was added to the layer.</param>
        /// <remarks>NOTE: subscribers should not call this directly.</remarks>
        protected void OnViewAdded(Layer layer, View view)
        {
            if (ViewAdded != null)
            {
                ViewAdded(layer, view);
            }
        }

        /// <summary>
        /// Invokes <see cref="ViewClosed"/>.
        /// </summary>
        /// <param name="layer">The <see cref="Layer"/> that is using a view that is closing.</param>
        /// <param name="view">The <see cref="View"/> that has closed.</param>
        /// <remarks>This event should only be triggered by the <see cref="View"/>. However, if you are a subscriber and you wish to 'request a view to close', you may call this method.</remarks>
        protected void OnViewClosed(Layer layer, View view)
        {
            if (ViewClosed != null)
            {
                ViewClosed(layer, view);
            }
        }

        /// <summary>
        /// Invokes <see cref="ViewAnimatedIn"/>.
        /// </summary>
        /// <param name="layer">The <see cref="Layer"/> that is using a view that has just animated in.</param>
        /// <param name="view">The <see cref="View"/> that just animated in.</param>
        protected void OnViewAnimatedIn(Layer layer, View view)
        {
            if (ViewAnimatedIn != null)
            {
                ViewAnimatedIn(layer, view);
            }
        }

        /// <summary>
        /// Invokes <see cref="ViewAnimatedOut"/>.
        /// </summary>
        /// <param name="layer">The <see cref="Layer"/> that is using a view that had just animated out.</param>
        /// <param name="view">The <see cref="View"/> that just animated out.</param>
        protected void OnViewAnimatedOut(Layer layer, View view)
        {
            if (ViewAnimatedOut != null)
            {
                ViewAnimatedOut(layer, view);
            }
        }

        /// <summary>
        /// Signature matches Action&lt;Layer, View&gt; so it can be subscribed directly to
        /// View.AnimatedOut.
        /// </summary>
        protected void RemoveViewInternal(Layer layer, View view)
        {
            view.Added -= OnViewAdded;
            view.Closed -= OnViewClosed;
            view.AnimatedIn -= OnViewAnimatedIn;
            view.AnimatedOut -= OnViewAnimatedOut;

            Destroy(view.gameObject);
            // Removed by the view's current name; Destroy is deferred, so the name is still
            // readable here.
            _views.Remove(view.Name);
        }
    }
}
