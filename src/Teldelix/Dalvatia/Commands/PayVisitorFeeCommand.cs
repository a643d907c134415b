/*
 * Runs the rent step after a player lands on a property another player owns. Execute reads the
 * owner, fee type and fee from the game data and keeps them in fields for the later handlers. Each
 * client then shows the message for its role: the owner, an onlooker, or the visitor's own client.
 * The visitor's own client also opens a pay view. Pressing pay fades that view out, tags the fee
 * type for analytics and sends PAY_VISITOR_FEE with the full game data to the host. Clients whose
 * local player is not the visitor also show a tray saying whether money, a passport or nothing
 * will be taken.
 */
using System;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;

namespace Teldelix.Dalvatia.Commands
{
	sealed class PayVisitorFeeCommand:ICommand
	{
		GameClient _gameClient;
		GameData _gameData;
		Guid _ownerId;
		Guid _visitorId;
		int _locationIndex;
		VisitorFeeType _feeType;
		int _visitorFee;
		/// <summary>
		/// Set only on the client that shows the pay view, so both pay handlers can run only after
		/// Execute has opened it.
		/// </summary>
		PayVisitorFeeView _view;

		/// <summary>
		/// Initializes a new instance of the <see cref="Teldelix.Dalvatia.Commands.PayVisitorFeeCommand"/> class.
		/// </summary>
		public PayVisitorFeeCommand(){}

		public void Execute(GameClient gameClient, GameData gameData)
		{
			_gameClient = gameClient;
			_gameData = gameData;

			// OWNER arrives as a GUID string, and new Guid throws FormatException if it is not
			// one.
			_ownerId = new Guid(_gameData.GetData<string>("OWNER"));
			_visitorId = _gameData.Player.id;
			_feeType = _gameData.GetData<VisitorFeeType>("FEE_TYPE");
			_locationIndex = _gameData.Player.PositionId;
			_visitorFee = _gameData.GetData<int>("FEE");

			PlayerManager playerManager = Game.inst.playerManager;
			Player owner = playerManager[_ownerId];
			Player visitor = playerManager[_visitorId];
			BoardSpace location = _gameClient.boardManager.GetSpaceAtIndex(_locationIndex);

			// The three branches are tried in order: the local owner, then any client not running
			// the visitor, then the visitor's own client. Each client takes exactly one.
			if(Game.inst.playerId == _ownerId)
			{
				string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_PROMPT_OWNER,
				                                             new Token("player", visitor.name),
				new Token("money", _visitorFee.ToString()));
				_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.POSITIVE_COLOUR, false);
			}
			else if(!_gameClient.network.IsThisMe(_gameData.Player.id))
			{
				string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_PROMPT_PARTY,
				                                             new Token("player", visitor.name),
				                                             new Token("money", _visitorFee.ToString()),
				                                             new Token("owner", owner.name));
				_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
			}
			else
			{
				string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_PROMPT_SELF,
															 new Token("owner", owner.name));
				_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR, false);

				// host tells player they have to pay and waits for their action
				GameController controller = SingletonMonoBehaviour<GameController>.Instance;
				PayVisitorFeeView prefab =
					controller.GetAsset<PayVisitorFeeView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_PAY_VISITOR_FEE);

				// The result is cast with as, so a view of another type gives null. In that case
				// no pay handler is attached and this command sends nothing to the host.
				_view = _gameClient.gameplayView.ShowCommandView(prefab, true, true) as PayVisitorFeeView;
				if(_view != null)
				{
					_view.Initialize(_gameClient, location, visitor, _feeType, _visitorFee);
					_view.PayClicked += OnPayClicked;
				}
			}
			
			// The tray follows the visitor's money. For example, with a fee of 200 and money of
			// 150 but two passports, the stamp tray shows and offers the last passport. With money
			// of 200 it shows the money tray with "+ " and the price tag. With no money and no
			// passports it shows the free pass text.
			if(_visitorId != Game.inst.playerId)
			{
				if(visitor.money >= _visitorFee)
				{
					string price = "+ " + LocalizationService.GetText(LocaleStringNames.MISC_PRICETAG,
											new Token("price", _visitorFee.ToString()));
					
					_gameClient.gameplayView.ShowGameplayMessageTray(true,
					                                                 GameplayMessageTray.GameplayMessageTray_Layout.PLAYER_AND_MONEY,
					                                                 price,
					                                                 null,
					                                                 owner.tokenIndex,
					                                                 GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.PAY_UP,
					                                                 LocalizationService.GetText(LocaleStringNames.VISITORFEE_VISITORFEE),
					                                                 GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.VISITOR_FEE_STARS);
				}
				else if(visitor.passports.Count > 0)
				{
					// use a passport
					_gameClient.gameplayView.ShowGameplayMessageTray(true,
					                                                 GameplayMessageTray.GameplayMessageTray_Layout.TWO_LEVEL_TEXT,
					                                                 LocalizationService.GetText(LocaleStringNames.VISITORFEE_TRAY_PAYWITHSTAMP),
					                                                 LocalizationService.GetText(LocaleStringNames.VISITORFEE_TRAY_NOTENOUGHMONEY),
					                                                 -1,
					                                                 GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.PAY_UP,
					                                                 LocalizationService.GetText(LocaleStringNames.VISITORFEE_VISITORFEE),
					                                                 GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.VISITOR_FEE_STARS,
					                                                 visitor.passports[visitor.passports.Count - 1]);
				}
				else
				{
					// no money or passport
					_gameClient.gameplayView.ShowGameplayMessageTray(true, 
					                                                 GameplayMessageTray.GameplayMessageTray_Layout.SIMPLE_TEXT,
																	 LocalizationService.GetText(LocaleStringNames.VISITORFEE_TRAY_FREEPASS),
					                                                 null,
					                                                 -1,
					                                                 GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.PAY_UP,
					                                                 LocalizationService.GetText(LocaleStringNames.VISITORFEE_VISITORFEE),
					                                                 GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.VISITOR_FEE_STARS);
				}
			}
		}

		void OnPayClicked()
		{
			// Dropping the click handler first means a second press cannot start another fade or
			// send a second event.
			_view.PayClicked -= OnPayClicked;
			_view.StartFadeOutAnimation();
			_view.ButtonFadeOutComplete += ViewOnButtonFadeOutComplete;

			Player owner = Game.inst.playerManager[_ownerId];
			// With no owner there is nothing to tag, so the fade handler is removed again and the
			// event goes out at once. The host still receives one PAY_VISITOR_FEE.
			if (owner == null)
			{
				_view.ButtonFadeOutComplete -= ViewOnButtonFadeOutComplete;
				
				_gameClient.gameplayView.CloseCommandView(true);
				_gameClient.network.RaiseEvent(NetworkEventType.Host,
				                               (byte)GameEvents.Host.PAY_VISITOR_FEE,
				                               _gameData.AsDictionary);
				
				return;
			}

			string ownerString = Game.inst.playerManager[_ownerId].name;
			string visitorString = Game.inst.playerManager[_visitorId].name;

			// Only these three fee types are tagged, and any other type tags nothing. The host
			// event is not sent here; it waits for the fade to finish.
			switch(_feeType)
			{
				case VisitorFeeType.Nothing:
					LocalyticsManager.TagEvent("VisitorFee_NoCollection");
					break;
				case VisitorFeeType.Money:
					LocalyticsManager.TagEvent("VisitorFee_MoneyCollected");
					break;
				case VisitorFeeType.Passport:
					LocalyticsManager.TagEvent("VisitorFee_StampCollected");
					break;
			}
		}

		void ViewOnButtonFadeOutComplete()
		{
			// Unsubscribing before raising means a later fade of the same view cannot send a
			// second PAY_VISITOR_FEE.
			_view.ButtonFadeOutComplete -= ViewOnButtonFadeOutComplete;

			_gameClient.network.RaiseEvent(NetworkEventType.Host,
			                               (byte)GameEvents.Host.PAY_VISITOR_FEE,
			                               _gameData.AsDictionary);
		}
	}
}
