using UnityEngine;

using Teldelix.Dalvatia.Managers;

namespace Teldelix.Dalvatia.UI
{
	/// <summary>
	/// Base for views that may also show a companion view on the TV and may hide themselves on the
	/// device while casting.
	/// </summary>
	public class CastableView : BlurredAnimatedView
	{
		[SerializeField] private AnimatedView _castViewPrefab = null;
		[SerializeField] private bool _animateCastView = false;

		/// <summary>
		/// When false, this view is hidden on the device for as long as anyone is casting.
		/// </summary>
		[SerializeField] private bool _deviceAndTV = true;


		// View that's shown on TV during casting
		private AnimatedView _castView = null;
		protected GameController _gameController;


		public AnimatedView CastView { get { return _castView; } }


		#region Main Methods

		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			this._gameController = GameController.Instance;
            
			//In order to register for all cast changed event, we need to hook into the statemachine
			Game.inst.StateData.CastingStateChanged += OnCastChangeOccurred;
		}

        protected override void OnViewInitialized()
        {
            if (_castViewPrefab != null)
            {
                // The cast view goes on the layer paired with this view's layer and is removed
                // again in OnViewDestroy.
                _castView = _gameController.ViewManager.AddView<AnimatedView>(_castViewPrefab, GameUtils.GetCastEquivalentLayer(_layer.Name), _animateCastView);
            }

            // Casting may already be under way when the view opens, so the current state is
            // applied at once.
            if (IsCasting())
            {
                StartCasting();
            }

        }

		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();
			
			// Remove the cast view if there is one
			if (_castView != null)
			{
				_gameController.ViewManager.RemoveView(_castView.Layer.Name, _castView.Name, _animateCastView);
			}

			Game.inst.StateData.CastingStateChanged -= OnCastChangeOccurred;
		}
		#region Cast Methods

		/// <summary>
		/// Returns true if we are in a cast state
		/// </summary>
		/// <returns></returns>
		protected bool IsCasting()
		{
			return Game.inst.StateData.IsSomeoneCasting;
		}

		protected void StartCasting()
		{
			if (!_deviceAndTV)
			{
				gameObject.SetActive(false);
			}
		}

		protected void StopCasting()
		{
			if (!_deviceAndTV)
			{
				gameObject.SetActive(true);
			}
		}

		#endregion
		#region Callbacks

		private void OnCastChangeOccurred(bool isCasting)
		{
			if (isCasting)
			{
				StartCasting();
			}
			else
			{
				StopCasting();
			}
		}

		#endregion
		#endregion
	}
}
