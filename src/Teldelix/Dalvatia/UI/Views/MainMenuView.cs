/*
 * Runs the main menu: it wires the Host, Join, Tutorial, Settings, Premium and cast buttons, and
 * drives a token system in which a player without premium needs at least one token to host or
 * join, with tokens refilling over time up to a cap. A Host or Join press records its choice in
 * _result, shows the loading overlay and either connects or acts at once; OnSystemEvent then reads
 * _result to create a room, close the menu or fall back to a local client. The token count and the
 * time of the next token live in PrefsManager, and EvaluateCoin, the countdown coroutine and the
 * Set* methods keep the panels in step with them.
 */
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI.Controls;
using Teldelix.Dalvatia.UI.Modals;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Teldelix.Dalvatia.UI.Views
{
	public class MainMenuView : CastableView
	{
		/// <summary>
		/// Which button started the current network flow; OnSystemEvent reads it when the
		/// connection state changes, and LeavingGame resets it to NONE.
		/// </summary>
		public enum MainMenuResult
		{
			NONE,
			HOST,
			JOIN,
			SETTINGS
		}

		public event Action ShowSettings;
		public event Action ShowPremium;

        public event Action ShowFTUXGoogleCast;

		private MainMenuResult _result;
		public MainMenuResult Result { get { return _result; } }

		[SerializeField]
		private Text _joinTextLine1, _joinTextLine2;
		[SerializeField]
		private Text _hostTextLine1, _hostTextLine2;
		[SerializeField]
		private Text _tutorialTextLine1, _tutorialTextLine2;
		[SerializeField]
		private Text _premiumButtonText;
		[SerializeField]
		private Text _tokenCountText;

		[SerializeField]
		private GameObject _premiumContainer;
		[SerializeField]
		private GameObject _timerContainer;
		[SerializeField]
		private GameObject _coinContainer;
		[SerializeField]
		private GameObject _unlockedContainer;

		[SerializeField]
		private Text _timerText;

		[SerializeField]
		private Button _hostGameButton;
		[SerializeField]
		private Button _joinGameButton;
		[SerializeField]
		private Button _tutorialButton;
		[SerializeField]
		private Button _premiumlButton;
		[SerializeField]
		private Button _settingsButton;
		[SerializeField]
		private CastButton _castButton;
		[SerializeField]
		private Animator _mainIntroAnimation;
		[SerializeField]
		private Animator _spotLighAnimation;

		private GameObject _background;
		private LoadingTransitionManager _loadingTransitionManager;
		private TutorialModal _tutorialModal;

		private Coroutine _timerCoroutine;
		private TimeSpan _timer;
		/// <summary>
		/// Moment the next token is earned, parsed from the COIN_TIMESTAMP preference; the
		/// countdown shows the time left until it.
		/// </summary>
		private DateTime _savedTime;

		private bool _showedAgeGate;

		private Networking.NetworkManager _netManager;

		/// <summary>
		/// Every listener and subscription added here is removed in OnViewDestroy, so the two must
		/// stay paired.
		/// </summary>
		protected override void OnViewStart()
		{
			base.OnViewStart();

			_hostGameButton.onClick.AddListener(OnHostGame);
			_joinGameButton.onClick.AddListener(OnJoinGame);
			_tutorialButton.onClick.AddListener(OnTutorial);
			_castButton.Casting += OnCastingRequested;
			_settingsButton.onClick.AddListener(OnSettingsButtonPressed);
			_premiumlButton.onClick.AddListener(OnPremiumButtonPressed);
			_mainIntroAnimation.Play("Main_menu_intro_animation 1");
			_spotLighAnimation.Play("searchlights_loop");

			_netManager = GameController.Instance.NetworkManager;

			// A local client is swapped for a Photon client on entry, so Host and Join first try
			// the online service; OnSystemEvent switches back to LOCAL only when a Host attempt is
			// disconnected.
			if (_netManager.IsLocal) 
			{ 
				_netManager.SwitchClientType(NetworkFactory.ConnectionType.PHOTON);
			}

			_netManager.Subscribe(NetworkEventType.System, OnSystemEvent);
		
			GameObject bg = GameController.Instance.GetAsset<GameObject>(GameDefines.AssetGroups.MENU_GROUP, GameDefines.Assets.MAINMENU_BACKGROUND);
			_background = GameObject.Instantiate(bg) as GameObject;
			
			_loadingTransitionManager = GameController.Instance.LoadingTransitionManager;

			// EvaluateAgeGate raises ShowFTUXGoogleCast until HAS_SEEN_FTUX_GOOGLE_CAST is true,
			// and ShowPremium on each start of the menu after that.
			EvaluateCoin();
			EvaluateAgeGate();

			_hostTextLine1.text = LocalizationService.GetText(LocaleStringNames.MAINMENU_START);

            LocalyticsManager.TagScreen("Main Menu");

            LocalyticsManager.SetCustomDimension(0, string.Empty);
        }

		/// <summary>
		/// Recomputes the time left from the clock on each call instead of subtracting a second, so
		/// a late frame does not make the display drift; 1 h 5 min 9 s left shows as 01:05:09.
		/// </summary>
		private void UpdateTimerSpan()
		{
			_timer = _savedTime.Subtract(DateTime.Now);
			_timerText.text = string.Format("{0:00}:{1:00}:{2:00}", _timer.Hours, _timer.Minutes, _timer.Seconds);
		}

		/// <summary>
		/// Ticks once a second until at most one second is left, then grants one token (capped at
		/// MAX_COIN_COUNT), moves the next-token time one recharge period on and re-runs
		/// EvaluateCoin to refresh the panels. The loop reads _timer as last set, so callers run
		/// UpdateTimerSpan before starting this; with a zero _timer the loop would be skipped and a
		/// token granted at once.
		/// </summary>
		private IEnumerator PremiumTimerCoroutine()
		{
			while (_timer.TotalSeconds > 1)
			{
				UpdateTimerSpan();
				yield return new WaitForSeconds(1f);
			}

			int coinCount = -1;
			// The default of 2 matches every other read of COIN_COUNT in this view.
			GameController.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out coinCount, 2);
			
			if (coinCount < GameDefines.Game.MAX_COIN_COUNT)
			{
				coinCount++;
			}

			GameController.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_COUNT, coinCount);
			// The next token is earned a period after this one, so this one is not counted again.
			GameController.Instance.PrefsManager.SetString(GameDefines.UserData.COIN_TIMESTAMP, _savedTime.AddHours(GameDefines.Game.COIN_RECHARGE_DELAY).ToString());
			GameController.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_NOTIFICATION_INDEX, -1);

			EvaluateCoin();

			yield return null;
		}

		/// <summary>
		/// Only system events with EventID 0 are handled; they carry a ClientState whose handling
		/// depends on _result.
		/// </summary>
		private void OnSystemEvent(NetworkEvent e)
		{
			if (e.EventID == 0)
			{
				GameData data = new GameData(e.Data);

				ClientState state = data.GetData<ClientState>(SystemEventData.ClientState.State);

				switch (state)
				{
					case ClientState.Disconnected:
						
						OnEnableInput(true);

						// A Host press that cannot reach the network falls back to a local client,
						// connects it and creates a room straight away; any other disconnect (a Join
						// press, or the Back that led here) leaves the menu as it is.
						if (_loadingTransitionManager.IsLoading) { _loadingTransitionManager.HideLoading(false); }
						if (_result != MainMenuResult.HOST) { break; }
						
						_netManager.SwitchClientType(Networking.NetworkFactory.ConnectionType.LOCAL);
						_netManager.Connect(_gameController.ConnectionData);
						_netManager.CreateRoom();
						break;
					case ClientState.Connected:
						
						switch (_result)
						{
							// Host connects first and creates the room only once the Connected
							// state arrives.
							case MainMenuResult.HOST:
								_netManager.CreateRoom();
								break;
							// A Join press closes the menu once connected, recording the player id
							// when the event is about this client; with _result at NONE nothing
							// happens.
							case MainMenuResult.JOIN:
								if (_netManager.IsThisMe(e.PlayerID)) { Teldelix.Dalvatia.Managers.Game.inst.playerId = e.PlayerID; }
								Close();
								break;
						}

						break;
					case ClientState.JoinedGame:
						if (_netManager.IsThisMe(e.PlayerID)) { Teldelix.Dalvatia.Managers.Game.inst.playerId = e.PlayerID; }
						Close();
						break;
					// Clearing the choice means a later disconnect will not start a local host,
					// and the buttons unlock again.
					case ClientState.LeavingGame:
						_result = MainMenuResult.NONE;
						OnEnableInput(true);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Undoes OnViewStart: stops the countdown, unhooks each button and the system-event
		/// subscription, and destroys the instantiated background.
		/// </summary>
		protected override void OnViewDestroy()
		{
			base.OnViewDestroy();

			if (_timerCoroutine != null)
			{
				StopCoroutine(_timerCoroutine);
				_timerCoroutine = null;
			}

			_hostGameButton.onClick.RemoveListener(OnHostGame);
			_joinGameButton.onClick.RemoveListener(OnJoinGame);
			_tutorialButton.onClick.RemoveListener(OnTutorial);
			_castButton.Casting -= OnCastingRequested;
			_settingsButton.onClick.RemoveListener(OnSettingsButtonPressed);
			_premiumlButton.onClick.RemoveListener(OnPremiumButtonPressed);

			_netManager.Unsubscribe(NetworkEventType.System, OnSystemEvent);
		
			Destroy(_background);
			_background = null;

			_gameController = null;
		}

		protected override void OnAnimateIn()
		{
			TriggerAnimatedIn();
		}

		protected override void OnAnimateOut()
		{
			TriggerAnimatedOut();
		}	

		/// <summary>
		/// Locks or unlocks all six menu buttons together; Host and Join disable them while a
		/// connection is pending, and Disconnected or LeavingGame enables them again.
		/// </summary>
		protected override void OnEnableInput(bool enable)
		{
			_hostGameButton.interactable = enable;
			_joinGameButton.interactable = enable;
			_tutorialButton.interactable = enable;
			_premiumlButton.interactable = enable;
			_settingsButton.interactable = enable;
			_castButton.interactable = enable;
		}

		/// <summary>
		/// Only CastingStarted, IsCasting and RequestToCast count as casting; any other action
		/// clears the flag. The host publishes the whole state through room properties, a connected
		/// client sends the action to the host as event 20, and with no connection only the local
		/// flag changes.
		/// </summary>
		private void OnCastingRequested(CastingAction castingAction)
		{
			bool isCasting = false;
			switch(castingAction)
			{
				case CastingAction.CastingStarted:		isCasting = true;	break;
				case CastingAction.IsCasting:			isCasting = true;	break;
				case CastingAction.RequestToCast:		isCasting = true;	break;
			}

			Game.inst.StateData.IsSomeoneCasting = isCasting;

            if (_netManager.IsHost)
            {
                _netManager.RoomProperties = Game.inst.StateData.Serialize();
            }
            else if (_netManager.IsConnected)
            {
                _netManager.RaiseEvent(Networking.NetworkEventType.Host, 20, new Dictionary<string, object>() { {"CAST_ACTION", (int)castingAction} });
            }
		}

		/// <summary>
		/// Without premium a join needs at least one token; otherwise ShowPremium is raised and
		/// nothing else changes. Tokens are checked here but not spent.
		/// </summary>
		private void OnJoinGame() 
		{
			bool hasPremium = false;
			GameController.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out hasPremium, false);

			int tokens = 0;
			GameController.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out tokens, 2);

			if (!hasPremium && tokens < 1)
			{
                LocalyticsManager.TagEvent("GoPremium_WarningDisplayed");

                if (ShowPremium != null)
				{
					ShowPremium();
				}

				return;
			}

			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel, false, 1);

			_result = MainMenuResult.JOIN;
			_loadingTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading", true);
			OnEnableInput(false);

			// When already connected the menu closes at once; otherwise the Connected event in
			// OnSystemEvent closes it.
			if (!_netManager.IsConnected)
			{
				_netManager.Connect(_gameController.ConnectionData);
			}
			else
			{
				Close();
			}

            LocalyticsManager.TagEvent("MainMenu_JoinGame");
        }

		/// <summary>
		/// Same token check as OnJoinGame, but the flow ends in a room: CreateRoom at once when
		/// connected, after the Connected event otherwise, or on a local client if that connection
		/// drops.
		/// </summary>
		private void OnHostGame() 
		{
			bool hasPremium = false;
			GameController.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out hasPremium, false);

			int tokens = 0;
			GameController.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out tokens, 2);

			if (!hasPremium && tokens < 1) 
			{
                LocalyticsManager.TagEvent("GoPremium_WarningDisplayed");

                if (ShowPremium != null)
				{
					ShowPremium();
				}

				return;
			}

			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiButtonClickGeneric, GameDefines.Audio.Channels.SfxChannel, false, 1);

			_result = MainMenuResult.HOST;
			_loadingTransitionManager.ShowLoading(GameDefines.Game.LoadingViewName, "UILoading", true);
			OnEnableInput(false);

			if (!_netManager.IsConnected)
			{
				_netManager.Connect(_gameController.ConnectionData);
			}
			else
			{
				_netManager.CreateRoom();
			}

            LocalyticsManager.TagEvent("MainMenu_HostGame");
        }

		/// <summary>
		/// Loads the tutorial view into the UIModals layer; OnTutorialClosed removes it when it
		/// closes.
		/// </summary>
		private void OnTutorial()
		{
			TutorialModal tutorial = _gameController.GetAsset<TutorialModal>("Master", GameDefines.Assets.VIEW_TUTORIAL);
			_tutorialModal = _gameController.ViewManager.AddView<TutorialModal>(tutorial, "UIModals", true, string.Empty); 
			_tutorialModal.Closed += OnTutorialClosed;
		}

		private void OnTutorialClosed(Layer layer, View view)
		{
			_gameController.ViewManager.RemoveView(layer.Name, view.Name, false);	
		}

		private void OnSettingsButtonPressed()
		{
			_gameController.AudioManager.Play(GameDefines.Audio.UiSfx.UiGreyButtonClick, GameDefines.Audio.Channels.SfxChannel, false, 1);

			if (ShowSettings != null) 
			{
				ShowSettings();
			}
		}

		private void OnPremiumButtonPressed()
		{
            LocalyticsManager.TagEvent("MainMenu_GoPremium");

            if (ShowPremium != null)
			{
				ShowPremium();
			}
		}

		private void OnCloseModal(Layer layer, View view)
		{
			_gameController.ViewManager.RemoveView(layer.Name, view.Name, true);

		}

		/// <summary>
		/// Runs the cast button's own click handling as if the user had pressed it.
		/// </summary>
		public void ForceCastButtonPressed()
		{
			_castButton.OnClicked();
		}

		/// <summary>
		/// Refreshes the token panel. Premium hides it; at the cap the coin shows with no timer.
		/// Below the cap, a next-token time still ahead starts the countdown, while one already
		/// passed grants every token earned since, saves the new count, and then either shows the
		/// full coin or saves the time of the next token and restarts the countdown.
		/// </summary>
		public void EvaluateCoin()
		{
			bool hasPremium = false;

			GameController.Instance.PrefsManager.GetBool(GameDefines.UserData.PREMIUM, out hasPremium, false);
			if (hasPremium)
			{
				SetPremium();
			}else{
				int tokenCount = -1;
				GameController.Instance.PrefsManager.GetInt(GameDefines.UserData.COIN_COUNT, out tokenCount, 2);
				_tokenCountText.text = tokenCount.ToString();
				if (tokenCount == GameDefines.Game.MAX_COIN_COUNT)
				{
					SetCoinAvailable();
				}else{
					SetCoinUnavailable();

					string where = string.Empty;
					GameController.Instance.PrefsManager.GetString(GameDefines.UserData.COIN_TIMESTAMP, out where, string.Empty);
					_savedTime = DateTime.Parse(where);
					DateTime now = DateTime.Now;

					if (now.CompareTo(_savedTime) < 0)
					{
						UpdateTimerSpan();

						if (_timerCoroutine != null)
						{
							StopCoroutine(_timerCoroutine);
							_timerCoroutine = null;
						}
					
						_timerCoroutine = StartCoroutine(PremiumTimerCoroutine());
					}else{
						TimeSpan diffTime = now - _savedTime;
						
						// The saved time is when the next token is earned: that token, plus one per
						// whole COIN_RECHARGE_DELAY since. With a delay of 2 hours and 5 hours
						// elapsed, 3 tokens are added.
						int diffHourTotal = (int)diffTime.TotalHours;
						int diffSecTotal = (int)diffTime.TotalSeconds;

						// One recharge period in seconds, e.g. 7200 for a 2 hour delay; 5 hours
						// past the saved time is 18000 s, and 18000 % 7200 = 3600, so the next
						// token comes in 3600 s.
						int seconds = GameDefines.Game.COIN_RECHARGE_DELAY * 60 * 60;

						int diffHour = diffHourTotal / GameDefines.Game.COIN_RECHARGE_DELAY + 1;
						// What is left of the period running now, 1 to a full period.
						int remainderSec = seconds - diffSecTotal % seconds;

						tokenCount += diffHour;
						if (tokenCount > GameDefines.Game.MAX_COIN_COUNT)
						{
							tokenCount = GameDefines.Game.MAX_COIN_COUNT;
						}

						GameController.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_COUNT, tokenCount);
						_tokenCountText.text = tokenCount.ToString();

						if (tokenCount == GameDefines.Game.MAX_COIN_COUNT)
						{
							SetCoinAvailable();
						}else{

							// The next token is earned at the end of the period running now.
							DateTime timer = DateTime.Now.AddSeconds(remainderSec);
							GameController.Instance.PrefsManager.SetString(GameDefines.UserData.COIN_TIMESTAMP, timer.ToString());
							_savedTime = timer;
							UpdateTimerSpan();

							if (_timerCoroutine != null)
							{
								StopCoroutine(_timerCoroutine);
								_timerCoroutine = null;
							}
					
							_timerCoroutine = StartCoroutine(PremiumTimerCoroutine());
						}

						GameController.Instance.PrefsManager.SetInt(GameDefines.UserData.COIN_NOTIFICATION_INDEX, -1);
					}
				}
			}
		}

		/// <summary>
		/// Chooses one event to raise: ShowFTUXGoogleCast while HAS_SEEN_FTUX_GOOGLE_CAST is false,
		/// else ShowPremium; with no handler attached nothing happens.
		/// </summary>
		public void EvaluateAgeGate()
		{
			bool hasSeenCast = false;
			GameController.Instance.PrefsManager.GetBool(GameDefines.UserData.HAS_SEEN_FTUX_GOOGLE_CAST, out hasSeenCast);

			if (!hasSeenCast)
			{
				if (ShowFTUXGoogleCast != null)
				{
					ShowFTUXGoogleCast();
				}
			}else{
				if (ShowPremium != null)
				{
					ShowPremium();
				}
			}
		}

		/// <summary>
		/// Premium replaces the token panel with the unlocked panel and stops the countdown, since
		/// tokens no longer gate Host or Join.
		/// </summary>
		public void SetPremium()
		{
			_premiumContainer.SetActive(false);
			_unlockedContainer.SetActive(true);

			if (_timerCoroutine != null)
			{
				StopCoroutine(_timerCoroutine);
				_timerCoroutine = null;
			}
		}

		/// <summary>
		/// The full-token state: coin shown, timer hidden and stopped, as there is no next token to
		/// count down to.
		/// </summary>
		public void SetCoinAvailable()
		{
			_unlockedContainer.SetActive(false);
			_timerContainer.SetActive(false);
			_premiumContainer.SetActive(true);
			_coinContainer.SetActive(true);

			if (_timerCoroutine != null)
			{
				StopCoroutine(_timerCoroutine);
				_timerCoroutine = null;
			}
		}

		/// <summary>
		/// Leaves the countdown running, since this is the state it runs in; EvaluateCoin starts it
		/// after calling this.
		/// </summary>
		public void SetCoinUnavailable()
		{
			_unlockedContainer.SetActive(false);
			_coinContainer.SetActive(false);
			_premiumContainer.SetActive(true);
			_timerContainer.SetActive(true);
		}
	}
}
