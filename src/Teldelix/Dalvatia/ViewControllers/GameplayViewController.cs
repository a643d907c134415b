/*
 * Drives the in-game UI for one gameplay session. The constructor builds the HUD, the background
 * and the main gameplay view, and later calls open and close secondary views such as cards, board
 * map, passports, settings, timer, money, message tray, introduction, full set and command views.
 * Most views are loaded from a prefab through the game controller and added to a named layer
 * through the view manager. Each is held in a field until its close method or Closed handler
 * removes it and nulls the field. Playing a card flows from the cards view into OnCardPlayed,
 * which either sends the request straight to the game client or first opens the board map or
 * passport picker and finishes the request in that picker's callback. Dispose must be called to
 * remove the views and unhook the board and player handlers the constructor added.
 */
using Teldelix.Combustion;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Dalvatia.ViewControllers
{
    //===============================================================================================================================
	public class GameplayViewController
	{
		#region Private Fields
		private GameController				_gameController;
		private ViewManager					_viewManager;
		private CardManager					_cardManager;
		private FullSetView					_fullSetView;
		/// <summary>
		/// Only one command view exists at a time; ShowCommandView closes any existing one before
		/// adding the new view.
		/// </summary>
		private View						_commandView;
		private GameplayHud					_hud;
		private GameplayMessageTray			_messageTray;
		private GameplayView				_view;
		private IntroductionView			_introductionView;
		private DeviceBackgroundCastView	_backgroundCastView;
		private GameplayCastView			_gameplayCastView;
		private GameEndCastView				_gameEndCastView;
		private FullSetCastView				_fullSetCastView;
		/// <summary>
		/// Created on the first StartTimer and reused by later calls; only CloseTimer removes the
		/// view and clears this field.
		/// </summary>
		private InterruptibleActionView		_timer;
		private BoardMapView				_boardMap;
		private PassportView				_passportView;
		private CardsView					_cardsView;
		private SettingsView				_settingsView;
		private MoneyView					_moneyView;
		private GameClient					_gameClient;
		private BoardManager				_boardManager;
		/// <summary>
		/// Id of the card being played, kept so the map and passport picker callbacks, which
		/// receive only the selection, can look the card up again; -1 until a card is played.
		/// </summary>
		private int							_playedCardId = -1;
		/// <summary>
		/// Maps a board property index to the id of the player holding its stamp; replaced
		/// wholesale by UpdatePassportData and handed to the board map.
		/// </summary>
		private Dictionary<int, Guid>		_playerStamps = new Dictionary<int, Guid>(new GenericEqualityComparer<int>());
		#endregion //Private Fields

		/// <summary>
		/// Raised after the introduction view closes and the tutorial animation has been started.
		/// </summary>
		public event Action IntroClosed;
		public FullSetView FullSetView { get { return _fullSetView; } }
		public GameplayView GameplayView { get { return _view; } }
		public GameplayHud Hud { get { return _hud; } }
		public View CommandView { get { return _commandView; } }
		public InterruptibleActionView Timer { get { return _timer; } }
		public BoardMapView BoardMap { get { return _boardMap; } }
		public PassportView PassportView { get { return _passportView; } }
		public CardsView CardsView { get { return _cardsView; } }
        public MoneyView MoneyView { get { return _moneyView; } }

        /// <summary>
        /// Write-only; forwards the text to the HUD, so it must not be set after Dispose has
        /// cleared the HUD.
        /// </summary>
        public string Money { set { _hud.SetMoney(value); } }
        /// <summary>
        /// Proxies the gameplay view's flag, so it is only usable while the gameplay view is set.
        /// </summary>
        public bool HasPlayableCard
        { 
            get { return _view.HasPlayableCard; }
            set { _view.HasPlayableCard = value; }
        }

        #region Constructor
        //===============================================================================================================================
        public GameplayViewController(BoardManager boardManager, CardManager cardManager, GameClient gameClient)
		{
			// Assets are loaded from the game group and added without animation: the HUD to UIHUD,
			// the device background to UIScreens and the gameplay view to UIViews.
			_gameController	= SingletonMonoBehaviour<GameController>.Instance;
			_viewManager	= SingletonMonoBehaviour<GameController>.Instance.ViewManager;

			_cardManager	= cardManager;
			_gameClient		= gameClient;

			GameplayHud hudPrefab = _gameController.GetAsset<GameplayHud>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_GAMEPLAY_HUD);
			_hud = _viewManager.AddView(hudPrefab, "UIHUD", false, string.Empty);

			DeviceBackgroundCastView bgPrefab = _gameController.GetAsset<DeviceBackgroundCastView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_DEVICE_BACKGROUND);
			_backgroundCastView = _viewManager.AddView(bgPrefab, "UIScreens", false, string.Empty);

			GameplayView view = _gameController.GetAsset<GameplayView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_GAMEPLAY);
			_view = _viewManager.AddView<GameplayView>(view, "UIViews", false, string.Empty);

			// The passport button icon may be absent, so it is only initialized for the local
			// player when set.
			if (_view.PassportButtonIcon != null)
			{
				_view.PassportButtonIcon.Initialize(Game.inst.player);
			}

			_view.ShowBoard += OnShowBoard;
			_view.ShowPassports += OnShowPassportView;
			_view.ShowCards += OnShowCards;
			_view.PassportFilled += OnPassportFilled;

			_hud.ShowSettings += ShowSettings;

			// Seeds the card count now; later changes arrive through OnPlayerDataUpdated.
			_view.CardCount = Game.inst.player.cards.Count;
			// These global events hold delegates to this controller, so Dispose removes them
			// again.
			Game.inst.player.PlayerUpdated += OnPlayerDataUpdated;
			Game.inst.playerManager.PlayerUpdated += OnPlayerUpdated;

            // Update the current game data.
            _boardManager = boardManager;
            // Board and space changes rebuild stamp data and refresh an open board map.
            _boardManager.BoardModified += OnBoardModified;
            _boardManager.SpaceModified += OnSpaceModified;
            
            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.UiSfx.Player_HUD_Intro, GameDefines.Audio.Channels.SfxChannel);
        }
		#endregion //Constructor

		#region Destructor
		//===============================================================================================================================
		public void Dispose()
		{
			// Each view is removed without animation and its field nulled; the null checks skip
			// views that are already cleared.
			if (_view != null)
			{
				_view.ShowBoard			-= OnShowBoard;
				_view.ShowPassports		-= OnShowPassportView;
				_view.ShowCards			-= OnShowCards;
				_viewManager.RemoveView(_view.Layer.Name, _view.Name, false);
				_view = null;
			}

			if (_hud != null)
			{
				_hud.ShowSettings -= ShowSettings;
				_viewManager.RemoveView(_hud.Layer.Name, _hud.Name, false);
				_hud = null;
			}

			if (_backgroundCastView != null)
			{
				_viewManager.RemoveView(_backgroundCastView.Layer.Name, _backgroundCastView.Name, false);
				_backgroundCastView = null;
			}

			_gameController	= null;
			_viewManager	= null;

            // Unlike the views, _boardManager is not null-checked here, so this step relies on it
            // still being set.
            _boardManager.BoardModified -= OnBoardModified;
            _boardManager.SpaceModified -= OnSpaceModified;

            _boardManager   = null;
			_cardManager	= null;
			_gameClient		= null;

			// Removes the global player handlers so the controller no longer receives player
			// updates.
			Game.inst.player.PlayerUpdated -= OnPlayerDataUpdated;
			Game.inst.playerManager.PlayerUpdated -= OnPlayerUpdated;
		}
		#endregion //Destructor

		#region Private Methods

		/// <summary>
		/// Updates the card count on every player change, but refreshes playable cards only while
		/// the cards view is open.
		/// </summary>
		private void OnPlayerDataUpdated(bool animateLastStamp)
		{
			_view.CardCount = Game.inst.player.cards.Count;

            List<int> playableCards = Game.inst.player.playableCards;
			if (_cardsView == null)
				return;
			_cardsView.UpdatePlayableCards(playableCards);
        }

        //===============================================================================================================================
        private void OnPlayerUpdated(Player player)
        {
            // Any player's update refreshes the local player's playable cards, not the updated
            // player's; nothing happens while the cards view is closed.
            if (_cardsView == null)
				return;
            List<int> playableCards = Game.inst.player.playableCards;
			_cardsView.UpdatePlayableCards(playableCards);
        }

        //===============================================================================================================================
        private void OnBoardModified()
		{
			// Stamp data is rebuilt even with no map open so the field stays current; an open map
			// is then rebuilt as a whole.
			UpdatePassportData();
			if (_boardMap != null)
			{
				_boardMap.InitializeBoard(_boardManager, _playerStamps);
			}
		}

		//===============================================================================================================================
		private void OnSpaceModified(int id)
		{
			// Same as OnBoardModified, but an open map re-initializes only the changed space,
			// looked up by its index.
			UpdatePassportData();
			if (_boardMap != null)
			{
				_boardMap.InitializeSpace(_boardManager.GetSpaceBehaviourAtIndex(id), _playerStamps);
			}
		}

		//===============================================================================================================================
		public View ShowCommandView(View prefab, bool animate=true, bool animateExisting=true)
		{
			// animateExisting controls how the old view leaves and animate controls how the new
			// one arrives; both default to true.
			if (_commandView != null)
			{
				CloseCommandView(animateExisting);
			}

			_commandView = _viewManager.AddView<View>(prefab, "UIScreens", animate, string.Empty);
			return _commandView;
		}

		//===============================================================================================================================
		public void CloseCommandView(bool animate=true)
		{
			// Does nothing when no command view is open.
			if (_commandView != null)
			{
				_viewManager.RemoveView(_commandView.Layer.Name, _commandView.Name, animate);
				_commandView = null;
			}
		}

        //===============================================================================================================================
        private void OnShowBoard()
		{
			// Opens the map with no restriction on selectable spaces.
			ShowMapPicker();
		}

		//===============================================================================================================================
		private void OnMapClosed(Layer layer, View view)
		{
			// Closing the map from its own Closed event goes through the same teardown as
			// CloseMapPicker.
			CloseMapPicker();
		}

		//===============================================================================================================================
		private void OnShowCards()
		{
			// Each call adds a new cards view on UIViews with animation and replaces the stored
			// reference; PlayCard and Closed are routed back to this controller.
			CardsView cardsPrefab = _gameController.GetAsset<CardsView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_CARDS);
			_cardsView = _viewManager.AddView<CardsView>(cardsPrefab, "UIViews", true, string.Empty);
			_cardsView.Manager = _cardManager;

			_cardsView.PlayCard += OnCardPlayed;
			_cardsView.Closed += OnCardsViewClosed;
		}

        //===============================================================================================================================
        public void ShowSettings()
        {
            // Loaded from the Master asset group, unlike the other views, and placed on the HUD
            // layer.
            SettingsView settingsPrefab = _gameController.GetAsset<SettingsView>("Master", GameDefines.Assets.VIEW_SETTINGS);
            _settingsView = _viewManager.AddView<SettingsView>(settingsPrefab, "UIHUD", true, string.Empty);

            _settingsView.Closed += OnSettingsViewComplete;

			// Multi-touch is switched off while settings are shown over an open board map and
			// switched back on in OnSettingsViewComplete under the same condition.
			if (_boardMap != null)
			{
				Input.multiTouchEnabled = false;
			}
        }

        //===============================================================================================================================
        private void OnSettingsViewComplete(Layer layer, View view)
        {
            // Removes the view passed by the Closed event, using that view's own layer and name.
            _viewManager.RemoveView(layer.Name, view.Name, true);
            _settingsView = null;

			if (_boardMap != null)
			{
				Input.multiTouchEnabled = true;
			}
		}

		//===============================================================================================================================
		private void OnCardsViewClosed(Layer layer, View view)
		{
			CloseCardsView();
		}

		//===============================================================================================================================
		public void CloseCardsView()
		{
			// Unhooks both handlers before removal so later events from the removed view no longer
			// reach this controller.
			if (_cardsView != null)
			{
				_cardsView.PlayCard -= OnCardPlayed;
				_cardsView.Closed -= OnCardsViewClosed;
				_viewManager.RemoveView(_cardsView.Layer.Name, _cardsView.Name, true);
				_cardsView = null;
			}
		}

		//===============================================================================================================================
		private void OnFullSetClosed(Layer layer, View view)
		{
			// Triggered by the full set view's Closed event; it unhooks itself before removing the
			// view.
			_fullSetView.Closed -= OnFullSetClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
			_fullSetView = null;
		}

		//===============================================================================================================================
		public void OnCardPlayed(int cardId)
		{
			// Stored first because any picker opened below finishes the play later in
			// OnCardMapPicked or OnCardPassportSelected.
			_playedCardId = cardId;

			// The int id is cast to the card action type to look the card up.
			Card card = _cardManager.GetCardByID((Card.eActionType)cardId);

			Dictionary<string, object> dataToPlayCard = new Dictionary<string, object>();
			dataToPlayCard.Add("CARD_ID", cardId);

			// Cards needing no extra data are requested right away with only CARD_ID; the others
			// open a picker, and the request waits for that picker's callback.
			if (card.AdditionalRequiredData != Card.eAdditionalRequiredData.None)
			{
				switch (card.AdditionalRequiredData)
				{

				case Card.eAdditionalRequiredData.Pick_UpToXSpaces:
				{
					// The map offers only the space ids GetSpaceIdsBetween returns for the
					// player's current position and a range argument of 5.
					int currentPosition = Game.inst.player.PositionId;
				 
					List<int> spacesWithinRange = _gameClient.boardManager.GetSpaceIdsBetween(currentPosition, 5);

					//set allowable spaces
					ShowMapPicker(spacesWithinRange);
					// For a card that is not Collectable, the map's close button is hidden.
					if (!card.Collectable)
					{
						_boardMap.CloseButton.gameObject.SetActive(false);
					}

					// Subscribed after ShowMapPicker because that call assigns the new _boardMap
					// being subscribed to.
					_boardMap.MapSpacePressed += OnCardMapPicked;
				}
				break;

				case Card.eAdditionalRequiredData.Pick_Map:
				{
					// Any space on the map can be picked for this type.
					ShowMapPicker();

					if (!card.Collectable)
					{
						_boardMap.CloseButton.gameObject.SetActive(false);
					}

					_boardMap.MapSpacePressed += OnCardMapPicked;
				}
				break;

				case Card.eAdditionalRequiredData.Pick_Player:
				case Card.eAdditionalRequiredData.Pick_Players:
				{
					// Pick_Player needs one selected player and Pick_Players needs two.
					int playersRequired = 1;
					if (card.AdditionalRequiredData == Card.eAdditionalRequiredData.Pick_Players)
					{
						playersRequired = 2;
					}

					List<string> playablePlayers = DalvatiaGameManager.DetermineCardPlayablePlayers(Game.inst.player, card);

					List<Guid> players = null;
					// Candidates become Guids only if there are enough of them; e.g. Pick_Players
					// with one candidate gives 1 < 2, so players stays null and the picker gets
					// null.
					if (playablePlayers.Count >= playersRequired)
					{
						players = new List<Guid>();
						foreach (string player in playablePlayers)
						{
							players.Add(new Guid(player));
						}
					}

					// For passport-exchanging cards the HUD shows the no-players message when too
					// few candidates exist and the swap prompt otherwise; other cards show a
					// message only when too few exist.
					if (card.ExchangesPassports)
					{
						if (players == null)
						{
							string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_SWAP_STAMPS_NO_PLAYERS);
							_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
						}
						else if (players.Count < playersRequired)
						{
							string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_SWAP_STAMPS_NO_PLAYERS);
							_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
						}
						else
						{
							string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_SWAP_STAMPS);
							_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
						}
					}
					else
					{
						if (players == null)
						{
							string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_SWAP_STAMPS_NO_PLAYERS);
							_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
						}
					}

					// The picker opens even when players is null: its close button follows
					// Collectable, an OK button is shown, current-player selection follows the
					// card, stamp indicators follow ExchangesPassports and the selection count is
					// playersRequired.
					ShowPassportPicker(players, card.Collectable, true, card.SelectCurrentPlayer, card.ExchangesPassports, playersRequired);

					// Subscribed after ShowPassportPicker because that call assigns the
					// _passportView being subscribed to.
					_passportView.PassportSelected += OnCardPassportSelected;
				}
				break;
				}
			}
			else
			{
				//play card
				RequestPlayCard(card, dataToPlayCard);
			}
		}

		//===============================================================================================================================
		private void OnCardMapPicked(int id)
		{
			// Looks the card up again from _playedCardId, since the map event supplies only the
			// picked space id.
			Card card = _cardManager.GetCardByID((Card.eActionType)_playedCardId);
			// Unsubscribes before CloseMapPicker, which nulls _boardMap.
			_boardMap.MapSpacePressed -= OnCardMapPicked;
			CloseMapPicker();
			int selectedId = 0;
			// For Pick_UpToXSpaces the value sent under MOVE_SPACE_COUNT is what
			// GetLengthBetweenIds returns from the player's position to the picked space;
			// otherwise it is the picked space id itself.
			if (card.AdditionalRequiredData == Card.eAdditionalRequiredData.Pick_UpToXSpaces)
			{
				selectedId = _gameClient.boardManager.GetLengthBetweenIds(Game.inst.player.PositionId, id); 
			}
			else
			{
				selectedId = id;
			}
			Dictionary<string, object> dataToPlayCard = new Dictionary<string, object>();
			dataToPlayCard.Add("CARD_ID", _playedCardId);
			dataToPlayCard.Add("MOVE_SPACE_COUNT", selectedId);

			RequestPlayCard(card, dataToPlayCard);
		}

		//===============================================================================================================================
		private void OnCardPassportSelected(List<Guid> players)
		{
			// Unhooks and closes the picker before building the request.
			_passportView.PassportSelected -= OnCardPassportSelected;
			ClosePassportPicker();

			Card card = _cardManager.GetCardByID((Card.eActionType)_playedCardId);

			Dictionary<string, object> dataToPlayCard = new Dictionary<string, object>();
			dataToPlayCard.Add("CARD_ID", _playedCardId);

			// Up to two selections are sent as strings under FIRST_PID and SECOND_PID; an empty
			// list sends only CARD_ID, and any third entry is ignored.
			if (players.Count > 0)
			{
				dataToPlayCard.Add("FIRST_PID", players[0].ToString());

				if (players.Count > 1)
				{
					dataToPlayCard.Add("SECOND_PID", players[1].ToString());
				}
			}

			RequestPlayCard(card, dataToPlayCard);
		}

		//===============================================================================================================================
		private void RequestPlayCard(Card card, Dictionary<string, object> data)
		{
			// Tags the MyCards_CardPlay analytics event with the card's action type before
			// anything else.
			Dictionary<string, string> eventAttributes = new Dictionary<string, string>();
			eventAttributes.Add("Card", card.ActionType.ToString());
			LocalyticsManager.TagEvent("MyCards_CardPlay", eventAttributes);

			// Removes RollDiceView from UIScreens without animation, then passes the data to the
			// game client.
			_gameController.ViewManager.RemoveView("UIScreens", "RollDiceView", false);

			_gameClient.RequestToPlayCard(data);
		}

		//===============================================================================================================================
		private void OnPassportFilled(Guid playerId) { }

		//===============================================================================================================================
		private void OnShowPassportView()
		{
			ShowPassportPicker();
		}

		//===============================================================================================================================
		private void OnPassportViewClosed(Layer layer, View view)
		{
			ClosePassportPicker();
		}

		//===============================================================================================================================
		private void UpdatePassportData()
		{
			// A new dictionary is built on each call, so a board map still holding the previous
			// one sees the old contents until it is re-initialized.
			_playerStamps = new Dictionary<int, Guid>(new GenericEqualityComparer<int>());
			foreach (Player player in Game.inst.playerManager.Players)
			{
				foreach (int passport in player.passports)
				{
					int propertyPassportId = _boardManager.GetPropertyIndexByPassportId(passport);
					// Passport value 100 is skipped, and when passports map to the same property
					// index the first player in Players order keeps it; e.g. if the first and
					// second players both hold passports mapping to index 7, index 7 maps to the
					// first player's id.
					if (passport != 100 && !_playerStamps.ContainsKey(propertyPassportId))
					{
						_playerStamps.Add(propertyPassportId, player.id);
					}
				}
			}
		}

		//===============================================================================================================================
		private void OnIntroductionViewClosed(Layer layer, View view)
		{
			// Unhooks and removes the introduction view, then starts the tutorial animation before
			// notifying IntroClosed listeners.
			_introductionView.Closed -= OnIntroductionViewClosed;
			_viewManager.RemoveView(layer.Name, view.Name, true);
			_introductionView = null;

			_view.PlayTutorialAnimation();

			// The null check skips raising the event when nothing is subscribed.
			if (IntroClosed != null)
				IntroClosed();
		}

		#endregion //Private Methods

		#region Public Methods

		//===============================================================================================================================
		public void StartIntroductionView()
		{
			// Adds the introduction on UIViews with animation; OnIntroductionViewClosed does the
			// cleanup.
			IntroductionView introPrefab = _gameController.GetAsset<IntroductionView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_INTRODUCTION);
			_introductionView = _viewManager.AddView<IntroductionView>(introPrefab, "UIViews", true, string.Empty);
			_introductionView.Closed += OnIntroductionViewClosed;
		}

		//===============================================================================================================================
		public void ShowJailBars(bool show)
		{
			// Forwards to the background cast view created in the constructor.
			_backgroundCastView.ShowJailBars(show);
		}

		//===============================================================================================================================
		public void StartFullSetView(GameClient gameClient, BoardSpace[] locations)
		{
			// The full set view is initialized with the client and locations passed in, not with
			// the stored _gameClient.
			FullSetView prefab = _gameController.GetAsset<FullSetView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_FULL_SET);
			_fullSetView = _viewManager.AddView<FullSetView>(prefab, "UIViews", true, string.Empty);
			_fullSetView.Initialize(gameClient, locations);
			_fullSetView.Closed += OnFullSetClosed;
		}

		//===============================================================================================================================
		public void SetCastingMode(bool isCasting)
		{
			// Casting shows the device background and hides the gameplay view's button backing;
			// leaving casting reverses both.
			_backgroundCastView.ShowBackground(isCasting);
			_view.ShowButtonBacking(!isCasting);
		}

		//===============================================================================================================================
		public void StartTimer(float duration, Card card, Player player)
		{
			// Only the first call loads and adds the timer view; later calls restart the existing
			// view with the new duration, card and player.
			if (_timer == null)
			{
				//load prefab
				InterruptibleActionView prefab = _gameController.GetAsset<InterruptibleActionView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_TIMER);
				_timer = _viewManager.AddView<InterruptibleActionView>(prefab, "UIScreens", true, string.Empty);
			}

			_timer.StartTimer(duration, card, player);
		}

		//===============================================================================================================================
		public void StopTimer()
		{
			// Stops the timer but leaves the view in place for reuse; CloseTimer also removes it.
			if (_timer != null)
			{
				_timer.StopTimer();
			}
		}

		//===============================================================================================================================
		public void CloseTimer()
		{
			if (_timer != null)
			{
				_timer.StopTimer();
				_viewManager.RemoveView(_timer.Layer.Name, _timer.Name, true);
				_timer = null;
			}
		}

		//===============================================================================================================================
		public void ShowMapPicker(List<int> availableSpots = null)
		{
			// Stamp data is rebuilt first so the new map shows current ownership; a null
			// availableSpots is passed through to the map unchanged.
			UpdatePassportData();
			BoardMapView prefab = _gameController.GetAsset<BoardMapView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_BOARDMAP);
			_boardMap = _viewManager.AddView<BoardMapView>(prefab, "UIViews", true, string.Empty);
			_boardMap.InitializeBoard(_boardManager, _playerStamps, availableSpots);
			_boardMap.Closed += OnMapClosed;
		}

		//===============================================================================================================================
		public void CloseMapPicker()
		{
			// Removal uses the fixed UIViews layer name, matching the layer where ShowMapPicker
			// adds the map.
			if (_boardMap != null)
			{
				_boardMap.Closed -= OnMapClosed;
				_viewManager.RemoveView("UIViews", _boardMap.Name, true);
				_boardMap = null;
			}
		}

		//===============================================================================================================================
		public void ShowPassportPicker(List<Guid> availablePlayers = null, bool showCloseButton = true, bool showOkButtonInstead = false, 
			bool currentPlayerSelected = true, bool allowStampIndicators = true, int numberOfSelectablePassports = 1)
		{
			// Each call adds a new passport view and overwrites _passportView; the optional
			// arguments pass straight to Initialize.
			PassportView prefab = _gameController.GetAsset<PassportView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_PASSPORT_VIEW);
			_passportView = _viewManager.AddView<PassportView>(prefab, "UIViews", true, string.Empty);
			_passportView.Initialize(availablePlayers, showCloseButton, showOkButtonInstead, currentPlayerSelected, allowStampIndicators, numberOfSelectablePassports);
			_passportView.Closed += OnPassportViewClosed;
		}

		//===============================================================================================================================
		public void ClosePassportPicker()
		{
			// Removal uses the fixed UIViews layer and the view's name.
			if (_passportView != null)
			{
				_passportView.Closed -= OnPassportViewClosed;
				_viewManager.RemoveView("UIViews", _passportView.name, true);
				_passportView = null;
			}
		}

		
		
		/// <summary>
		/// Queues the text on the HUD, with jumpQueue forwarded unchanged.
		/// </summary>
		public void SetHudMessageText(string text, GameplayHud.HudColour_Flag flag, bool jumpQueue = false)
		{
			_hud.QueueMessage(text, flag, jumpQueue);
		}

		//================================================================
		// Query the ETransferData to see if we happen to have any Money to show to the 
		// player, and if so, initialize the MoneyView with it.
		// Returns true iff there was Money to show to the player.
		//================================================================
		public bool ShowMoney(ETransferData transferData)
		{
			// Scans for the first MONEY entry and stops there; e.g. an empty transferData leaves
			// the flag false, so the method returns false without creating a view.
			bool bFoundMoney = false;
			for(int i =0; i < transferData.Count; ++i)
			{
				if(transferData[i].transferType == ETransferData.TransferType.MONEY)
				{
					bFoundMoney= true;
					break;
				}	
			}
			if(!bFoundMoney)
			{
				return false; // No Money to show to player
			}

			MoneyView prefab = _gameController.GetAsset<MoneyView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_MONEY);
			_moneyView = _viewManager.AddView<MoneyView>(prefab, "UIViews", false, string.Empty);

			// The view gets the ids of all players in playerManager order, plus the local player's
			// id.
			List<Guid> players = new List<Guid>();
			foreach (Player player in Game.inst.playerManager.Players)
			{
				players.Add(player.id);
			}
	
			_moneyView.Initialize(players, transferData, Game.inst.playerId);

            // The view signals through OnCanRemoveMoneyView when it may be removed, which calls
            // CloseShowMoney.
            _moneyView.OnCanRemoveMoneyView += CloseShowMoney;
			return true;
		}

		//================================================================
		// Closes the Money View
		//================================================================
		public void CloseShowMoney()
		{
            // Not null-checked, so this may only be called while a money view is open.
            _moneyView.OnCanRemoveMoneyView -= CloseShowMoney;
            _viewManager.RemoveView(_moneyView.Layer.Name, _moneyView.Name, false);
            _moneyView = null;
        }

        #endregion

        //===============================================================================================================================
        //  Game Play Message Tray Methods 
        //===============================================================================================================================


        //===============================================================================================================================
        public void ShowGameplayMessageTray ( 
                bool showForMyself, 
                GameplayMessageTray.GameplayMessageTray_Layout layout, 
                string text1, 
                string text2 = null, 
                int tokenId = -1, 
                GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex moneyBagsIndex = GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED,
				string badgeText = null,
                GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex badgeStarsIndex = GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.UNDEFINED, 
				int stampId = -1)
        {
            // The tray is created once and reused; Unity's object boolean test treats a destroyed
            // tray like null, so a new one is added in that case too.
            if (!_messageTray)
            {
                GameplayMessageTray prefab = _gameController.GetAsset<GameplayMessageTray>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_GAMEPLAY_MESSAGE_TRAY);
                _messageTray = _viewManager.AddView<GameplayMessageTray>(prefab, "UIScreens", true, string.Empty);
            }

			// Content is re-initialized on every call; the money bags image is set only for an
			// index other than UNDEFINED, and the badge only when badgeText is non-null.
			_messageTray.InitializeContent (showForMyself, layout, text1, text2, tokenId, stampId);
            if (moneyBagsIndex != GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UNDEFINED)
            {
                _messageTray.InitializeMrMoneyBags (moneyBagsIndex);
            }

			if (badgeText != null)
			{
				_messageTray.InitializeBadge (badgeText, badgeStarsIndex);
			}
        }

        //===============================================================================================================================
        public void CloseGameplayMessageTray()
        {
            // Removes the tray from UIScreens by name with animation and clears the reference, so
            // the next show creates a new tray.
            if (_messageTray)
            {
                _viewManager.RemoveView("UIScreens", _messageTray.name, true);
                _messageTray = null;
            }
        }
    }
}
