using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using UnityEngine;

namespace Teldelix.Dalvatia.Commands
{
	/// <summary>
	/// Runs when a token finishes a move or airport warp. It builds the path, hooks the token
	/// events, then hands off to the command for the landing action once the token arrives.
	/// </summary>
	public sealed class MoveToLocationCommand:ICommand
	{
		GameClient _gameClient;
		GameData _gameData;
		Player _player;
		PlayerToken _playerToken;
		int _newLocation;
		MoveType _moveType;
		BoardSpaceAction _action;
		bool _freeParking;


		/// <summary>
		/// Initializes a new instance of the <see cref="Teldelix.Dalvatia.Commands.MoveToLocationCommand"/> class.
		/// </summary>
		public MoveToLocationCommand(){}


		/// <summary>
		/// Expects "ACTION" and "MOVE_TYPE" in gameData, plus "FEE" when the action is PayRent. The
		/// handlers must be attached before Move or Teleport starts, so that an arrival raised
		/// during the animation is not missed.
		/// </summary>
		public void Execute(GameClient gameClient, GameData gameData)
		{
			_gameClient = gameClient;
			_gameData = gameData;
			_player = _gameData.Player;
			
			_action = _gameData.GetData<BoardSpaceAction>("ACTION");
			_moveType = _gameData.GetData<MoveType>("MOVE_TYPE");
			
			// determine if fee should be paid
			if(_action == BoardSpaceAction.PayRent)
			{
				// the owner may now be in jail
				Player owner =
					_gameClient.boardManager.GetOwnerByPassportId(_gameClient.boardManager.GetPassportIdByPropertyIndex(_player.PositionId));

				// When the owner is in jail the action becomes Nothing, so TransitionToNextAction
				// takes the default branch and PayVisitorFeeCommand never runs.
				if(owner.inJail)
				{
					// owner in jail, don't pay, clear action
					_action = BoardSpaceAction.Nothing;

					if(Game.inst.playerId == owner.id)
					{
						// message self
						string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_INJAIL_SELF);
						_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR, false);
					}
					else
					{
						// message player
						string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_INJAIL_PARTY,
								new Token("player", owner.name));
						_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
					}
				}

				// keep rent displayed
				int fee = _gameData.GetData<int>("FEE");
				// This runs whether or not the owner is in jail, so the rent tag stays visible
				// even when nothing is paid.
				_gameClient.boardManager.UpdateRentTag(_player.PositionId, fee);
			}
			
			_gameClient.gameplayView.CloseGameplayMessageTray();

			List<SpaceBehaviour> path = new List<SpaceBehaviour>();

			// This branch only runs for non-airport moves. The inner test therefore only lets Move
			// through, and any other move type leaves the path empty.
			if(_action==BoardSpaceAction.GoToJail && _moveType != MoveType.Airport)
			{
				if(_moveType == MoveType.Regular || _moveType == MoveType.Airport)
				{
					SpaceBehaviour cornerJail =
					_gameClient.boardManager.GetSpaceBehaviourForType(SpaceType.GOTO_JAIL);

					// The walk ends on the go-to-jail corner instead of the landing index. The
					// jail transfer itself is left to GotoJailCommand after arrival.
					path.AddRange(_gameClient.boardManager.GetSpacePositionsBetween(_player.PreviousPositionId, cornerJail.id));
				}
			}
			else if (_action == BoardSpaceAction.GoToJail && _moveType == MoveType.Airport )
			{
				// A single entry makes the airport branch below teleport straight onto the corner.
				// If the corner is not found, the path stays empty and the token moves along an
				// empty path.
				SpaceBehaviour cornerJail = 	_gameClient.boardManager.GetSpaceBehaviourForType(SpaceType.GOTO_JAIL);
				
				if (cornerJail != null)
				{
					path.Add(cornerJail);
				}
			}
			else if(_action == BoardSpaceAction.GetOutOfJail)
			{
				// get going straight to getoutofjail
				SpaceBehaviour space = _gameClient.boardManager.GetSpaceBehaviourAtIndex(_player.PositionId);
				// The two identical entries make the token animate to this space and then on to
				// the next move.
				if(space != null)
					path.AddRange(new SpaceBehaviour[]{space, space}); // needs to be add twice so animates to here -^ _^- then the next moveto
			}
			else if(_moveType == MoveType.Regular)
			{
				// build path around board
				path.AddRange(_gameClient.boardManager.GetSpacePositionsBetween(_player.PreviousPositionId, _player.PositionId));
			}
			else if(_moveType == MoveType.Airport)
			{
				// warp to location, no path

				if (Game.inst.player.id == gameData.Player.id) //message self
				{
					string name = _gameClient.boardManager.GetSpaceAtIndex(_gameData.Player.PositionId).LocaleKey;

					string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_AIRPORT_USED_SELF,
					                                             new Token("location",
					                                                       LocalizationService.GetText(name)));
					_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.POSITIVE_COLOUR, false);
				}
				else
				{
					string name = _gameClient.boardManager.GetSpaceAtIndex(_gameData.Player.PositionId).LocaleKey;

					string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_AIRPORT_USED_PARTY,
					                                             new Token("player", _gameData.Player.name), 
					                                             new Token("location",
					                                                       LocalizationService.GetText(name)));
					_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
				}

				SpaceBehaviour space = _gameClient.boardManager.GetSpaceBehaviourAtIndex(_player.PositionId);
				if(space != null)
					path.Add(space);
			}

			// tag self landing with destination
			if (gameData.Player.id == Game.inst.player.id)
			{
				Dictionary<string, string> locationTag = new Dictionary<string, string>();
				// This assumes the path has at least one entry. An empty path, such as a missing
				// space or an unhandled move type, makes the index -1 and throws here.
				locationTag.Add("Location_Name", path[path.Count - 1].gameObject.name);
				LocalyticsManager.TagEvent("SpaceLand_Location", locationTag);
			}

			_playerToken = _player.token;
			// All three handlers come off when the token arrives, so one command reacts to at most
			// one arrival, one pass of Go and one free parking.
			_playerToken.Arrived += OnTokenMoved;
			_playerToken.PassGo += OnPassGo;
			_playerToken.FreeParking += OnFreeParking;
			
			if(_moveType == MoveType.Airport && path.Count>0)
			{
				int airportPosition = -1;
				// A position of 99 is passed on as -1. Any other position maps to its index within
				// a row of ten, minus one, clamped at -1. For example, 15 gives 4 and 10 gives -1.
				if(_player.PositionId != 99)
				{
					airportPosition = Mathf.Max(-1, _player.PositionId %10 - 1);
				}

				// The first argument is path[0]. For a jail trip by airport this is the corner
				// space, and for an ordinary flight it is the destination.
				_playerToken.Teleport(path[0], path[0].laneAnchor, 3f,  true, airportPosition);
			}
			else
			{
				GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.PLAYER_START_MOVE, GameDefines.Audio.Channels.GameplaySfxChannel);
				
				_playerToken.Move(path);
			}
		}

		void OnFreeParking()
		{
			_playerToken.FreeParking -= OnFreeParking;

			// This is set but never read within this class.
			_freeParking = true;
			
			_gameClient.gameplayView.GameplayView.CueBanner(BannerType.FREE_PARKING);

			string text = LocalizationService.GetText(LocaleStringNames.MESSAGE_FREE_PARKING);
			_gameClient.gameplayView.SetHudMessageText(text, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);

		}

		void OnPassGo()
		{
			_playerToken.PassGo -= OnPassGo;

			_gameClient.gameplayView.GameplayView.CueBanner(BannerType.PASS_GO);
			
			if (_gameData.Player.id == Game.inst.player.id)
			{
				// The counter and the tag are only updated on the moving player's own client, so
				// each pass of Go is counted once.
				Game.inst.player.passGoCount++;
				Dictionary<string, string> passGo = new Dictionary<string, string>();
				passGo.Add("Amount", Game.inst.player.money.ToString());
				passGo.Add("Count", Game.inst.player.passGoCount.ToString());
				LocalyticsManager.TagEvent("PassGo", passGo);
			}
		}

		void OnTokenMoved()
		{
			_playerToken.Arrived -= OnTokenMoved;
			_playerToken.PassGo -= OnPassGo;
			_playerToken.FreeParking -= OnFreeParking;

			// The board manager is told about the arrival before ownership is checked and the next
			// command starts.
			_gameClient.boardManager.PlayerTokenMoved(_player.id);

			// is location owned?
			int passportId = _gameClient.boardManager.GetPassportIdByPropertyIndex(_player.PositionId);
			// A negative passport id means the space is not an ownable property.
			if (passportId >= 0)
			{
				Player owner = _gameClient.boardManager.GetOwnerByPassportId(passportId);

				// Only landing on your own property shows a message here. Landing on someone
				// else's property goes through the PayRent path.
				if (owner != null && owner.id == _player.id)
				{
					// is self
					
					if (_gameData.Player.id == Teldelix.Dalvatia.Managers.Game.inst.player.id)
					{
						// me
						string text = LocalizationService.GetText(LocaleStringNames.MESSAGE_PASSPORT_LANDED_OWNED);
						_gameClient.gameplayView.SetHudMessageText(text, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
					}
					else
					{
						//any other player
						string text = LocalizationService.GetText(LocaleStringNames.MESSAGE_PASSPORT_LANDED,
																  new Token("player", _gameData.Player.name), 
																  new Token("location",
																			LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(_player.PositionId).LocaleKey)));
						_gameClient.gameplayView.SetHudMessageText(text, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
					}

				}
			}
			
			TransitionToNextAction();
		}

		void TransitionToNextAction()
		{

			if (_gameData.Player.id == Game.inst.player.id)
			{
				Dictionary<string, string> landResult = new Dictionary<string, string>();
				landResult.Add("Land_Result", _action.ToString());
				LocalyticsManager.TagEvent("SpaceLand_Result", landResult);
			}

			// Each branch hands the same gameData to the next command, which reads its own keys
			// from it.
			switch(_action)
			{
				case BoardSpaceAction.Purchase:
					new BuyLocationCommand().Execute(_gameClient, _gameData);
					break;

				case BoardSpaceAction.PayRent:
					new PayVisitorFeeCommand().Execute(_gameClient, _gameData);
					break;

				case BoardSpaceAction.GoToJail:
					if (_gameData.Player.id == Game.inst.player.id)
					{
						LocalyticsManager.TagEvent("GoToJail_Space");
					}
					// This repeats the check above it. That one decides the analytics tag, and
					// this one picks between the self message and the other-players message.
					if(Game.inst.player.id == _player.id) // this is a player send this to only this player
					{
						// message to self
						string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_JAIL_GOTOJAIL_SELF);
						_gameClient.gameplayView.SetHudMessageText(message,GameplayHud.HudColour_Flag.NEGATIVE_COLOUR , false);
					}
					else
					{
						// message to player
						string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_JAIL_GOTOJAIL_PARTY, new Token("player", _player.name));
						_gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
					}
					new GotoJailCommand().Execute(_gameClient, _gameData);
					break;

				case BoardSpaceAction.GetOutOfJail:
					// player is here on host, running command and giving them result of look on card to roll - or nothing if they can roll with their paid dice

					bool onHost = _gameClient.network.IsThisMe(_gameData.Player.id);

					// Only the client that the network reports as this player raises events. The
					// other clients just show the result.
					if(onHost)
					{
						// The key is optional. When it is missing, this counts as not paid.
						bool playerPaidOut = _gameData.ContainsData("PAID_AND_SHOULD_REROLL") && _gameData.GetData<bool>("PAID_AND_SHOULD_REROLL");

						if(playerPaidOut)
						{
							// if the get our of jail cost player their paid dice and we want to display that we have them, resend a go to roll 

							if(Game.inst.player.id == _player.id)
							{
								// Ends the turn with PAID_AND_SHOULD_REROLL set, so the host gives this
								// player another turn to roll the dice they paid for.
								_gameClient.network.RaiseEvent(NetworkEventType.Host,
																   (byte)GameEvents.Host.PLAYER_TURN_END,
																   _gameData.AsDictionary);
							}
						}
						else
						{
							// progress without banner or roll from the jail card
							_gameClient.network.RaiseEvent(NetworkEventType.Host, 
						                               (byte)GameEvents.Host.ROLL_DICE_CHOICE, 
						                               new Dictionary<string, object>() { { "CHOICE", (int)RollDiceChoice.Move } });
						}
					}
					break;

				case BoardSpaceAction.PickUpChance:
				case BoardSpaceAction.PickUpDalvatia:
					// are collectable
					new PickupCardCommand().Execute(_gameClient, _gameData);
					break;

				case BoardSpaceAction.TravelOnAirport:
					// traveling via airport needs to handle two animations. one where 'pause' for flight and then there is a second animation through the game controller transition (seamless)
					new AirportCommand().Execute(_gameClient, _gameData);
					break;
				
				default:
					// Only the landing player's client ends the turn, so the host receives one
					// PLAYER_TURN_END event per landing.
					if(_gameClient.network.IsThisMe(_gameData.Player.id)) // can end localy as don't need donation
					{
						_gameClient.network.RaiseEvent(NetworkEventType.Host,
													   (byte)GameEvents.Host.PLAYER_TURN_END,
													   null);
					}
					break;
			}
		}
	}
}
