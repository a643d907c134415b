/*
 * Shows the board as a zoomable map inside a blurred animated view. On awake it subscribes to
 * pinch events from the game's input processor, indexes the serialized map spaces by ID, gives
 * each indexed space a type piece built from a prefab chosen by its space type, and forwards space
 * presses as MapSpacePressed. InitializeBoard then copies board state into the indexed spaces and
 * marks which ones can be picked, while pinch movement rescales the map within fixed bounds.
 * OnViewDestroy reverses the subscriptions and empties the index, so InitializeBoard only works
 * between awake and destroy.
 */
using System;
using System.Collections.Generic;

using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Input;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.UI.Controls;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI
{

	public class BoardMapView : BlurredAnimatedView {

		#region Inspector Fields
		[SerializeField] Button _closeButton = null;
		[SerializeField] MultitouchScrollRect _mapScroller = null;
		[SerializeField] RectTransform _map = null;
		/// <summary>
		/// Indexed by the integer value of each space's SpaceType, so the list order must follow
		/// that enum and hold an entry for every type used on the map.
		/// </summary>
		[SerializeField] List<SpaceControl> _spaceTypePrefabs = null;
		#endregion

		#region Private Member Fields
		[SerializeField] List<Sprite> _tokens = new List<Sprite>();
		[SerializeField] List<Sprite> _ownerTokens = new List<Sprite>();
		[SerializeField] List<BoardMapSpace> _spaces = new List<BoardMapSpace>();

		/// <summary>
		/// Filled from _spaces in OnViewAwake and emptied in OnViewDestroy; every lookup by space
		/// ID in this class goes through it.
		/// </summary>
		[NonSerialized] readonly IDictionary<int, BoardMapSpace> _spacesMap = new Dictionary<int, BoardMapSpace>( new GenericEqualityComparer<int>() );

		PinchInputProcessor _pinchProcessor = null;
		/// <summary>
		/// Zoom bounds applied to the map's uniform scale in OnPinchMoved.
		/// </summary>
		float _minScale = 1.0f;
		float _maxScale = 3.0f;
		Vector2 _pinchCenter = Vector2.zero;
		Vector2 _pinchDelta = Vector2.zero;
		float _pinchDist = 0.0f;
		float _oldDist = 0.0f;
		float _distDelta = 0.0f;
		float _deltaScale = 0.0f;
		/// <summary>
		/// Running zoom written to the map; it is never read back from _map, so zooming starts from
		/// a scale of one whatever the map's authored scale is.
		/// </summary>
		Vector3 _newScale = Vector3.one;
		#endregion

		#region Public Members
		/// <summary>
		/// Raised when a space is pressed.
		/// </summary>
		public event Action<int> MapSpacePressed;

		/// <summary>
		/// Gets the CloseButton of the view.
		/// </summary>
		/// <value>Close button on the view.</value>
		public Button CloseButton
		{
			get { return _closeButton; }
		}
		#endregion

		#region BoardMapView Inherited Methods
		/// <summary>
		/// OnViewAwake is called when the view is first created.
		/// </summary>
		protected override void OnViewAwake()
		{
			base.OnViewAwake();

			_pinchProcessor = SingletonMonoBehaviour<GameController>.Instance.InputManager.GetProcessor<PinchInputProcessor>();
			// The same numeric codes are passed to Unsubscribe in OnViewDestroy, so both places
			// must stay in step with the handlers.
			_pinchProcessor.Subscribe(1, OnPinchStarted);
			_pinchProcessor.Subscribe(2, OnPinchEnded);
			_pinchProcessor.Subscribe(3, OnPinchMoved);
			_pinchProcessor.IsPaused = false;

			_closeButton.onClick.AddListener(OnClose);

			// Setup
			for (int i = 0; i < _spaces.Count; i++)
			{
				// Only the first space with a given ID is indexed, subscribed and given a type
				// piece; later duplicates are skipped.
				if (_spacesMap.ContainsKey(_spaces[i].ID))
					continue;

				_spacesMap.Add(_spaces[i].ID, _spaces[i]);
				_spacesMap[_spaces[i].ID].SpacePressed += OnSpacePressed;

				// Add the type piece!
				SpaceControl newType = Instantiate(_spaceTypePrefabs[(int)_spaces[i].SpaceType]);
				// The type piece is parented to its space and its local transform reset, so it
				// sits on the space's origin at the space's scale and turns by the space's
				// Orientation in degrees about Z.
				newType.transform.SetParent(_spacesMap[_spaces[i].ID].transform);
				newType.transform.localPosition = Vector3.zero;
				newType.transform.localScale = Vector3.one;
				newType.transform.localRotation = Quaternion.Euler(0, 0, _spacesMap[_spaces[i].ID].Orientation);

				_spacesMap[_spaces[i].ID].SpaceControl = newType;
			}

			PlayTutorialAnimation();
            LocalyticsManager.TagScreen("2D Map");
		}

		protected override void OnViewStart()
		{
			base.OnViewStart();

			// Enable Multi Touch!!
			Input.multiTouchEnabled = true;
		}

		/// <summary>
		/// OnViewDestroy is called when the view is being destroyed.
		/// </summary>
		protected override void OnViewDestroy()
		{
			Input.multiTouchEnabled = false;

			_pinchProcessor.IsPaused = true;
			_pinchProcessor.Unsubscribe(1, OnPinchStarted);
			_pinchProcessor.Unsubscribe(2, OnPinchEnded);
			_pinchProcessor.Unsubscribe(3, OnPinchMoved);
			_pinchProcessor = null;

			for (int i = 0; i < _spaces.Count; i++)
			{
				// Has to run before the Clear below, because each space is found through
				// _spacesMap.
				_spacesMap[_spaces[i].ID].SpacePressed -= OnSpacePressed;
			}

			_spacesMap.Clear();

			_closeButton.onClick.RemoveListener(OnClose);
		}

		/// <summary>
		/// OnEnableInput is called when you want the view to enable or disable Input.
		/// </summary>
		/// <param name="enable">Determines whether input is enabled for this view.</param>
		protected override void OnEnableInput(bool enable)
		{
		}
		#endregion

		#region Public API
		/// <summary>
		/// Initializes the board.
		/// </summary>
		/// <param name="board">Board.</param>
		/// <param name="pickableSpots">List of spots available for selection.</param>
		public void InitializeBoard(BoardManager board, Dictionary<int, Guid> stampData, List<int> pickableSpots = null)
		{
			// Without a pick list every space is pickable and none is highlighted; with one, only
			// listed spaces are pickable and highlighted. For example, with pickableSpots {3, 7},
			// space 3 becomes pickable and highlighted while space 5 becomes neither.
			var highlist = pickableSpots != null;
			bool pickable = true;

			// Set up
			foreach (KeyValuePair<int, SpaceBehaviour> space in board.BoardBehaviour.Spaces)
			{
				pickable = true;

				if (highlist)
				{
					pickable = pickableSpots.Contains(space.Key);
				}

				InitializeSpace(space.Value, stampData);
				// Each board space key must already be in _spacesMap, or this indexer throws;
				// InitializeSpace skips unknown IDs, but this lookup does not.
				_spacesMap[space.Key].Pickable = pickable;
				_spacesMap[space.Key].Highlighted = highlist && pickable;
			}
		}

		/// <summary>
		/// Initializes a space on the layout.
		/// </summary>
		/// <param name="space">Space.</param>
		public void InitializeSpace(SpaceBehaviour space, Dictionary<int, Guid> _stampData)
		{
			// Spaces whose ID is not on the map are ignored.
			if (_spacesMap.ContainsKey(space.id))
				{
					_spacesMap[space.id].Initialize(space, _stampData, _tokens, _ownerTokens);
				}
		}

		/// <summary>
		/// Plays the tutorial animation found in the Animator component.
		/// </summary>
		public void PlayTutorialAnimation()
		{
			bool shouldDisplayTutorial;
			Teldelix.Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.PrefsManager.GetBool(GameDefines.UserData.SHOW_MAP_TUTORIAL, out shouldDisplayTutorial, true);

			// The trigger fires once: after it fires, the preference is set to false and later
			// calls skip it.
			if (shouldDisplayTutorial)
			{
				_animator.SetTrigger("Tutorial");
				Teldelix.Combustion.Utilities.SingletonMonoBehaviour<GameController>.Instance.PrefsManager.SetBool(GameDefines.UserData.SHOW_MAP_TUTORIAL, false);
			}
		}
		#endregion

		#region Event Listening
		/// <summary>
		/// Called when a BoardMapSpace is pressed.
		/// </summary>
		/// <param name="id">Location identifier.</param>
		private void OnSpacePressed(int id)
		{
			if (null != MapSpacePressed)
			{
				MapSpacePressed(id);
			}
		}
		#endregion

		#region Pinch Handlers
		private void OnPinchStarted(object sender, EventArgs args)
		{
			// Pinch values are multiplied by the canvas scale of this view; storing the start
			// distance lets the first move measure its change from where the pinch began.
			_pinchCenter = (args as PinchEventArgs).Center * GameUtils.GetCanvasScale(transform as RectTransform);
			_pinchDelta = (args as PinchEventArgs).Delta * GameUtils.GetCanvasScale(transform as RectTransform);
			_pinchDist = (args as PinchEventArgs).Size * GameUtils.GetCanvasScale(transform as RectTransform);
		}

		private void OnPinchEnded(object sender, EventArgs args)
		{
		}

		private void OnPinchMoved(object sender, EventArgs args)
		{
			// The previous distance is kept before being overwritten, so _distDelta is the change
			// since the last pinch event.
			_oldDist = _pinchDist;

			_pinchCenter = (args as PinchEventArgs).Center * GameUtils.GetCanvasScale(transform as RectTransform);
			_pinchDelta = (args as PinchEventArgs).Delta * GameUtils.GetCanvasScale(transform as RectTransform);
			_pinchDist = (args as PinchEventArgs).Size * GameUtils.GetCanvasScale(transform as RectTransform);

			_distDelta = _pinchDist - _oldDist;

			// Scale
			_deltaScale = (_distDelta * _map.localScale.x) / _map.rect.width * 2;

			_newScale.x += _deltaScale;
			_newScale.y += _deltaScale;

			// Only x is tested because x and y always change together. For example, 2.95 + 0.1 =
			// 3.05 is clamped to 3.
			if (_newScale.x > _maxScale)
			{
				_newScale.x = _maxScale;
				_newScale.y = _maxScale;
			}
			else if (_newScale.x < _minScale)
			{
				_newScale.x = _minScale;
				_newScale.y = _minScale;
			}

			_map.localScale = _newScale;
		}
		#endregion

		#region Event listening
		/// <summary>
		/// Called when close button is pressed.
		/// </summary>
		private void OnClose()
		{
			Close();
		}
		#endregion
	}
}
