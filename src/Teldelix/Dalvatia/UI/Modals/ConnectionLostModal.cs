/*
 * Runs the reconnect popup. On awake it captures the client id and last room name and creates a
 * RejoinClient subscribed to its results. At the end of the frame it shows the reconnecting panel
 * and makes the first attempt. A successful result shows the success panel, disposes the client
 * and raises Reconnected. Any other result shows the failure panel; there, Try Again retries, and
 * Quit disposes the client and raises QuitRequested.
 */
using System;
using System.Collections;
using RejoinResult = Teldelix.Dalvatia.Defines.GameEventData.RejoinGame.RejoinResult;
using Teldelix.Dalvatia.Clients;
using Assets.Dalvatia.Source.UI.Controls;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Modals
{
	/// <summary>
	/// Represents the popup that shows the user while trying to reconnect
	/// due to a temporary disconnect, or failure to rejoin as the case may be.
	/// </summary>
	public sealed class ConnectionLostModal : BlurredAnimatedView
	{
		#region Public Events
		
		/// <summary>
		/// Event that is fired when the user quits the application.
		/// </summary>
		public event Action QuitRequested;
		
		/// <summary>
		/// Event that is fired when the connection has been re-established.
		/// </summary>
		public event Action Reconnected;
		
		#endregion
		
		
		#region Enums

		public enum State
		{
			None,
			Reconnecting,
			Failure,
			Success
		}

		#endregion


		#region Inspector attributes
		
		[SerializeField]
		private Button _tryAgainButton = null;
		
		[SerializeField]
		private Button _quitButton = null;
		
		[SerializeField]
		private CanvasGroupHelper _reconnectingPanel = null;
		
		[SerializeField]
		private CanvasGroupHelper _failedPanel = null;
		
		[SerializeField]
		private CanvasGroupHelper _successPanel = null;
		
		#endregion

		
		#region Private members

		private CanvasGroup _currentPanel;
		
		private RejoinClient _rejoinClient;
		private GameController _gameController;
		private Guid _clientId;
		private string _roomName;

		/// <summary>
		/// Starts as None, so the first SetState to any other state goes through.
		/// </summary>
		private State _state;
		
		#endregion
		
		
		#region Unity overrides
		
		protected override void OnViewAwake()
		{
			base.OnViewAwake();
			
			_quitButton.onClick.AddListener(OnQuitClicked);
			_tryAgainButton.onClick.AddListener(OnTryAgainClicked);

			_gameController = SingletonMonoBehaviour<GameController>.Instance;
			_clientId = Game.inst.ClientId;
			_roomName = Game.inst.LastRoomName;

			_rejoinClient = new RejoinClient(SingletonMonoBehaviour<GameController>.Instance.NetworkManager);
			_rejoinClient.ResultReceived += OnResultReceived;

			StartCoroutine(WaitAndSetState());
		}

		private IEnumerator WaitAndSetState()
		{
			yield return new WaitForEndOfFrame();

			SetState(State.Reconnecting, true);
			_rejoinClient.AttemptConnection(_gameController.ConnectionData, _clientId, _roomName);
		}
		
		protected override void OnViewDestroy()
		{
			_quitButton.onClick.RemoveListener(OnQuitClicked);
			_tryAgainButton.onClick.RemoveListener(OnTryAgainClicked);

			base.OnViewDestroy();
		}
		
		#endregion

		
		#region Public methods
		
		private void HidePanels()
		{
			_reconnectingPanel.gameObject.SetActive(false);
			_failedPanel.gameObject.SetActive(false);
			_successPanel.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// The first time, the new panel is shown at full alpha immediately. Afterwards, the
		/// current panel fades out over 0.25 s (0 s when instant), and the new one fades in after
		/// that. A call with the current state does nothing.
		/// </summary>
		public void SetState(State state, bool instant = false)
		{
			if(_state == state)
				return;
			
			// All panels are deactivated first. The fade-out tween reactivates the outgoing panel
			// through UpdatePanelAlpha while its alpha is above zero.
			HidePanels();
			
			_state = state;
			
			CanvasGroup panel = null;
			
			switch(_state)
			{
				case State.Reconnecting:
					panel = _reconnectingPanel.canvasGroup;
					break;
					
				case State.Failure:
					panel = _failedPanel.canvasGroup;
					break;
				
				case State.Success:
					panel = _successPanel.canvasGroup;
					break;
			}
			
			// Stops a fade still running from an earlier change, so its completion callback cannot
			// swap in an outdated panel.
			LeanTween.cancel(gameObject);
			
			float time = instant ? 0f : 0.25f;
			if(_currentPanel == null)
			{
				_currentPanel = panel;
				_currentPanel.gameObject.SetActive(true);
				_currentPanel.alpha = 1f;
			}
			else
			{
				LeanTween.value(gameObject, UpdatePanelAlpha, 1f, 0f, time)
					.setEase(LeanTweenType.easeOutSine)
					.setOnComplete(() =>
					{
						// _currentPanel changes only after the fade-out, so UpdatePanelAlpha
						// drives the old panel first and the new one second.
						_currentPanel = panel;
						LeanTween.value(gameObject, UpdatePanelAlpha, 0f, 1f, time).setEase(LeanTweenType.easeOutSine);
					});
			}
		}
		
		#endregion
		
		
		#region Private methods
		
		private void OnResultReceived(RejoinResult rejoinResult)
		{
			switch(rejoinResult)
			{
				// The client is disposed only on success or quit. After a failure it stays alive,
				// so Try Again can reuse it.
				case RejoinResult.Successful:
				{
					SetState(State.Success);
					_rejoinClient.Dispose();
					
					if(Reconnected != null)
						Reconnected();
					break;
				}
				
				default:
				{
					SetState(State.Failure);
					break;
				}
			}
		}
		
		private void UpdatePanelAlpha(float a)
		{
			_currentPanel.alpha = a;
			// A panel at zero alpha is deactivated, and any other value reactivates it.
			_currentPanel.gameObject.SetActive(!Mathf.Approximately(a, 0f));
		}
		
		private void OnQuitClicked()
		{
			_rejoinClient.Dispose();
			
			if(QuitRequested != null)
				QuitRequested();
		}
		
		private void OnTryAgainClicked()
		{
			SetState(State.Reconnecting);
			_rejoinClient.AttemptConnection(_gameController.ConnectionData, _clientId, _roomName);
		}

		#endregion
	}
}
