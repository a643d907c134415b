/*
 * Shows the card drawn on a card space and then moves the turn on. Execute needs ACTION and
 * CARD_ID in the game data and a player, and stops silently if any is missing. The card is fetched
 * by id and shown in a command view. On the drawing player's client the view waits for OK. A
 * collectable card then ends the turn, and any other card is passed to the gameplay view. On other
 * clients the OK button is hidden and the view closes itself after CARD_SHOW_TIME.
 */
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using UnityEngine;

namespace Teldelix.Dalvatia.Commands
{
	sealed class PickupCardCommand:ICommand
	{
		GameData _gameData;
		GameClient _gameClient;
		Combustion.Managers.ViewManager _viewManager;

		ShowCardView _showCardView;
		int _cardId;
		Card _card;

		/// <summary>
		/// Initializes a new instance of the <see cref="Teldelix.Dalvatia.Commands.PickupCardCommand"/> class.
		/// </summary>
		public PickupCardCommand(){}

		public void Execute(GameClient gameClient, GameData gameData)
		{
			_gameData = gameData;
			_gameClient = gameClient;

			// Without either key no view opens and no event is sent.
			if (!_gameData.ContainsData("ACTION") ||
				! _gameData.ContainsData("CARD_ID"))
			{
				return;
			}

			bool isChance = _gameData.GetData<BoardSpaceAction>("ACTION") == BoardSpaceAction.PickUpChance;
			_cardId = _gameData.GetData<int>("CARD_ID");

			// Any action other than PickUpChance is treated as an economy card, including
			// PickUpDalvatia.
			Card.eCardType cardType = isChance ? Card.eCardType.Chance : Card.eCardType.Dalvatia;

			// A null player stops here too, before any message, view or event.
			if (_gameData.Player == null)
			{
				return;
			}

			// A card id of -1 means there is no card to show. The landing player's client reports
			// PLAYER_TURN_END directly, so the turn keeps moving.
			if (_cardId == -1)
			{
				if (gameClient.network.IsThisMe(_gameData.Player.id))
				{
					gameClient.network.RaiseEvent(NetworkEventType.Host,
					                              (byte)GameEvents.Host.PLAYER_TURN_END,
					                              null);
				}

				return;
			}

			string typeText = isChance ? LocalizationService.GetText(LocaleStringNames.CHANCE_CARD) : LocalizationService.GetText(LocaleStringNames.DALVATIA_CARD);
			string text = Game.inst.player.id == _gameData.Player.id
				              ? LocalizationService.GetText(LocaleStringNames.DRAW_CARD_SELF, new Token("type", typeText))
				              : LocalizationService.GetText(LocaleStringNames.DRAW_CARD_PARTY, 
				                                            new Token("player", _gameData.Player.name),
				                                            new Token("type", typeText));
			
			_gameClient.gameplayView.SetHudMessageText(text, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);

			_viewManager = SingletonMonoBehaviour<GameController>.Instance.ViewManager;
			ShowCardView prefab =
				SingletonMonoBehaviour<GameController>.Instance.GetAsset<ShowCardView>(GameDefines.AssetGroups.GAME_GROUP,
				                                         GameDefines.Assets.VIEW_SHOWCARD);
			
			_showCardView = _gameClient.gameplayView.ShowCommandView(prefab, true, true) as ShowCardView;

			// The card is looked up in the local card manager by id, so clients holding the same
			// CARD_ID show the same card.
			_card = gameClient.cardManager.GetCardByID(_cardId);

			if(_gameData.Player.id == Game.inst.player.id)
			{
				if(_card.ActionType == Card.eActionType.C_GoToJail)
				{
					LocalyticsManager.TagEvent("GoToJail_Chance");
				}
				// Value is compared by size. A value of -300 against money of 250 shows the
				// pay-with-stamp hint, while money of 300 would not.
				if(_card.ActionType == Card.eActionType.C_PayHospitalFee && _gameData.Player.money < Mathf.Abs(_card.Value))
				{
					string payWithStampMessage = LocalizationService.GetText(LocaleStringNames.MESSAGE_CARD_PAY_WITH_STAMP);
					_gameClient.gameplayView.SetHudMessageText(payWithStampMessage, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
				}
				Dictionary<string, string> cardTag = new Dictionary<string, string>();
				cardTag.Add("Card", _card.ActionType.ToString());
				if (_card.CardType == Card.eCardType.Chance)
				{
					LocalyticsManager.TagEvent("ChanceCard_Draw", cardTag);
				}
				else
				{
					LocalyticsManager.TagEvent("HereNowCard_Draw", cardTag);
				}
			}

			_showCardView.Initialize(_card, _gameData.Player.id);

			// Only the drawing player's client can accept the card, so only it goes on to end the
			// turn or play the card.
			if (_gameClient.network.IsThisMe(_gameData.Player.id))
			{
				_showCardView.OkButton.onClick.AddListener(OnCardAccepted);
			}
			else
			{
				_showCardView.OkButton.gameObject.SetActive(false);
				
				// The tween only counts time: after CARD_SHOW_TIME seconds it closes the view on
				// onlooking clients.
				LeanTween.value(_showCardView.gameObject, 0f, 1f, GameDefines.Game.CARD_SHOW_TIME)
				         .setOnComplete(RemoveCardView);
			}
		}

		void RemoveCardView()
		{
			_gameClient.gameplayView.CloseCommandView(true);

			_showCardView = null;
		}

		void OnCardAccepted()
		{
			// The listener is removed first so a second press cannot close the view again or send
			// another event.
			_showCardView.OkButton.onClick.RemoveListener(OnCardAccepted);

			RemoveCardView();

			// Collectable cards end the turn at once. Other cards go to the gameplay view by id,
			// and this command sends no event for them.
			if (_card.Collectable)
			{
				// collect it
				_gameClient.network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.PLAYER_TURN_END, null);
			}
			else
			{
				_gameClient.gameplayView.OnCardPlayed(_card.id);
			}
		}
	}
}
