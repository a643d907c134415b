using System;
using System.Collections.Generic;
using Teldelix.Combustion.Attributes;
using Teldelix.Combustion.UI;

namespace Teldelix.Combustion.Managers
{
    /// <summary>
    /// The LoadingTransitionManager gives the tools necessary to add, remove and manage loading view presentation.
    /// </summary>
    [BoilerplateDescription("Provides functionality for showing and hiding loading views.")]
    public sealed class LoadingTransitionManager : BaseManager
    {
        /// <summary>
        /// Backing for the view manager, so we can avoid an unnecessary dependancy on the mediator.
        /// </summary>
        private ViewManager _viewManager;

        /// <summary>
        /// A reference to the current loading view.
        /// </summary>
        private View _currentLoadingView;

        /// <summary>
        /// Whether or not <see cref="Initialize"/> has been called yet.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// A mapping of names to loading views.
        /// </summary>
        private Dictionary<string, View> _loadingViews = new Dictionary<string, View>();

        /// <summary>
        /// Creates a new instance of LoadingTransitionManager.
        /// </summary>
        public LoadingTransitionManager() { }

        public event Action TransitionedIn;
        public event Action TransitionedOut;

        /// <summary>
        /// Gets the current loading view.
        /// </summary>
        public View LoadingView { get { return _currentLoadingView; } }

        /// <summary>
        /// Returns whether or not the current view is the loading screen.
        /// </summary>
        public bool IsLoading { get { return _currentLoadingView != null; } }

        #region BaseManager Overrides

        /// <summary>
        /// Called when the manager has been disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // The cached views are only dropped from the map. Only the view currently shown is
            // removed from the view manager.
            _loadingViews.Clear();

            // The view manager check covers disposal before Initialize was ever called.
            if (_currentLoadingView != null && _viewManager != null)
            {
                _viewManager.RemoveView(_currentLoadingView.Layer.name, _currentLoadingView.Name, false);
            }

            _currentLoadingView = null;
            _viewManager = null;
            
            // Event subscribers are released so that disposed-manager callbacks cannot fire later.
            TransitionedIn = null;
            TransitionedOut = null;

            // Resetting the flag makes every Show, Hide and progress call throw until Initialize
            // is called again.
            _initialized = false;
        }
        #endregion

        /// <summary>
        /// Performs required initialization tasks that are necessary for the object to function. 
        /// </summary>
        public void Initialize(ViewManager viewManager)
        {
            // Initialize may run only once per lifetime, or again after Dispose has reset the
            // flag. A second call throws.
            if (!_initialized)
            {
                _viewManager = viewManager;
                _initialized = true;
            }
            else
                throw new InvalidOperationException("LoadingTransitionManager was already Initialized.");
        }

        /// <summary>
        /// Adds a loading view to the local cache of loading views so it can be shown when needed.
        /// </summary>
        /// <param name="name">The name you'll use to reference the loading view.</param>
        /// <param name="loadingView">The loading view to cache.</param>
        /// <exception cref="ArgumentNullException">The 'name' parameter was null or empty, or if the 'view' parameter was null.</exception>
        /// <exception cref="InvalidOperationException">A loading view with the name supplied was already added.</exception>
        public void AddLoadingView(string name, View loadingView)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            // Duplicate names throw instead of overwriting the cached view.
            if (_loadingViews.ContainsKey(name))
                throw new InvalidOperationException(string.Format("Loading view with the same name already exists - '{0}'.", name));

            if (loadingView == null)
                throw new ArgumentNullException("loadingView");

            _loadingViews.Add(name, loadingView);
        }

        /// <summary>
        /// Destroys a loading view if it exists and marks it for disposal.
        /// If the loading view we're destroying is current, removes it from the view hierarchy - without applying any transition effects.
        /// </summary>
        /// <param name="name">The name of the loading view to remove.</param>
        /// <exception cref="ArgumentNullException">The 'name' parameter was null or empty.</exception>
        /// <exception cref="InvalidOperationException">If a loading view with the specified name does not exist.</exception>
        public void DestroyLoadingView(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            if (!_loadingViews.ContainsKey(name))
                throw new InvalidOperationException(string.Format("Loading view with the name '{0}' could not be found.", name));

            // The current view is identified by comparing the cached prefab's GameObject name with
            // the shown view's Name.
            if (_currentLoadingView != null && _loadingViews[name].gameObject.name == _currentLoadingView.Name)
            {
                // The view is removed without animation, so no TransitionedOut event is raised for
                // it.
                _viewManager.RemoveView(_currentLoadingView.Layer.Name, _currentLoadingView.Name, false);
                _currentLoadingView = null;
            }

            _loadingViews.Remove(name);
        }

        /// <summary>
        /// Destroys all loading view if it exists. If there is a current loading view, that view is also removed from 
        /// the view manager.
        /// </summary>
        public void DestroyAllLoadingViews()
        {
            // The current view is removed without animation, and no TransitionedOut event fires.
            if (_currentLoadingView != null)
            {
                _viewManager.RemoveView(_currentLoadingView.Layer.Name, _currentLoadingView.Name, false);
                _currentLoadingView = null;
            }

            _loadingViews.Clear();
        }

        /// <summary>
        /// Shows a loading view with the name specified, and adds it to the layer specified. Optionally tells the view to animate in.
        /// </summary>
        /// <param name="loadingViewName">The name of the loading view to show.</param>
        /// <param name="layer">The name of the targeted layer.</param>
        /// <param name="animateIn">Whether or not to use the view animation in feature.</param>
        /// <exception cref="InvalidOperationException">The 'Initialize' function must be called before calling ShowLoading.</exception>
        /// <exception cref="InvalidOperationException">Attempting to call ShowLoading when a loading view is already present.</exception>
        /// <exception cref="ArgumentNullException">The 'loadingViewName' parameter was null or empty.</exception>
        /// <exception cref="ArgumentNullException">The 'layer' parameter was null or empty.</exception>
        public void ShowLoading(string loadingViewName, string layer, bool animateIn = true)
        {
            if (!_initialized)
                throw new InvalidOperationException("LoadingTransitionManager was not initialized. Call 'Initialize' before attempting to make changes.");

            // Only one loading view can be shown at a time. A view still animating out counts as
            // present until its AnimatedOut arrives.
            if (_currentLoadingView != null)
                throw new InvalidOperationException("Can't show a loading view, there is a loading view already present.");

            if (string.IsNullOrEmpty(loadingViewName))
                throw new ArgumentNullException("loadingViewName");

            if (string.IsNullOrEmpty(layer))
                throw new ArgumentNullException("layer");

            View loadingPrefab;
            if (_loadingViews.TryGetValue(loadingViewName, out loadingPrefab))
            {
                // The returned instance, not the cached prefab, becomes current. IsLoading is
                // therefore true from this point, even while the view animates in.
                _currentLoadingView = _viewManager.AddView<View>(loadingPrefab, layer, animateIn, string.Empty);

                // With animation, TransitionedIn is delayed until the view reports AnimatedIn.
                // Without it, TransitionedIn fires before this method returns.
                if (animateIn)
                    _currentLoadingView.AnimatedIn += OnLoadingViewAnimatedIn;
                else
                {
                    if (TransitionedIn != null)
                        TransitionedIn();
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("Loading view with the name '{0}' was not found.", loadingViewName));
            }
        }

        /// <summary>
        /// Hides the current loading view, and destroys it. Optionally tells the view to animate out.
        /// </summary>
        /// <param name="animateOut">Whether or not to use the view animation out feature.</param>
        /// <exception cref="InvalidOperationException">The 'Initialize' function must be called before calling HideLoading.</exception>
        /// <exception cref="InvalidOperationException">Attempting to call HideLoading when no loading view is present.</exception>
        public void HideLoading(bool animateOut = true)
        {
            if (!_initialized)
                throw new InvalidOperationException("LoadingTransitionManager was not initialized. Call 'Initialize' before attempting to make changes.");

            if (_currentLoadingView == null)
                throw new InvalidOperationException("There is no loading view to transition out.");

            // When animating, the view stays current until AnimatedOut arrives. IsLoading stays
            // true and ShowLoading keeps throwing until then. The handler is added before the
            // removal, which may raise AnimatedOut at once.
            if (animateOut)
                _currentLoadingView.AnimatedOut += OnLoadingViewAnimatedOut;

            _viewManager.RemoveView(_currentLoadingView.Layer.Name, _currentLoadingView.Name, animateOut);

            if (!animateOut)
            {
                // Without animation, the reference is cleared before TransitionedOut fires, so
                // handlers already see IsLoading as false.
                _currentLoadingView = null;
                if (TransitionedOut != null)
                    TransitionedOut();
            }
        }

        /// <summary>
        /// Updates the progress for the current loading view. Note - Not all loading views may have a method to support updating the progress.
        /// This method simply enforces that the progress can be updated if a loading view supports it.
        /// </summary>
        /// <param name="progress">The progress from 0..1 representing the amount of assets that have been loaded.</param>
        /// <exception cref="InvalidOperationException">The 'Initialize' function must be called before calling UpdateLoadingProgress.</exception>
        /// <exception cref="InvalidOperationException">Attempting to call UpdateLoadingProgress when no loading view is present.</exception>
        public void UpdateLoadingProgress(float progress)
        {
            if (!_initialized)
                throw new InvalidOperationException("LoadingTransitionManager was not initialized. Call 'Initialize' before attempting to make changes.");

            // This method only validates its state. The progress value is never passed to the
            // view.
            if (_currentLoadingView == null)
                throw new InvalidOperationException("There is no loading view to change the progress of.");
        }

        /// <summary>
        /// Called when the loading view has been animated in.
        /// </summary>
        /// <param name="layer">The layer reporting the transition event.</param>
        /// <param name="view">The view being introduced.</param>
        private void OnLoadingViewAnimatedIn(Layer layer, View view)
        {
            // The handler is detached so that it runs only once per ShowLoading.
            _currentLoadingView.AnimatedIn -= OnLoadingViewAnimatedIn;

            if (TransitionedIn != null)
                TransitionedIn();
        }

        /// <summary>
        /// Called when the loading view has been animated out.
        /// </summary>
        /// <param name="layer">The layer reporting the transition event.</param>
        /// <param name="view">The view being transitioned out.</param>
        private void OnLoadingViewAnimatedOut(Layer layer, View view)
        {
            _currentLoadingView.AnimatedOut -= OnLoadingViewAnimatedOut;
            // The reference is cleared before TransitionedOut fires, so a handler can call
            // ShowLoading straight away.
            _currentLoadingView = null;

            if (TransitionedOut != null)
                TransitionedOut();
        }
    }
}
