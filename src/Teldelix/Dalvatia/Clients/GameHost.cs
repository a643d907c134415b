/*
 * Runs the host side of a networked game: it listens for host-type network events, turns each into
 * a game response, broadcasts that response as a game event, and then republishes the serialized
 * shared state as room properties. Most events go to an IGameManager created in StartHosting.
 * Ready and rejoin events are handled here, using a list of rejoining players and the last game
 * response to bring a returning client back in step. HandlePlayerKicked either ends a kicked
 * player's turn or sends a pass bid for them through the same event path. StartHosting must be
 * called first, because the game manager stays null until then and is null again after
 * StopHosting.
 */
using Teldelix.Combustion.Collections;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Defines;
using RejoinGame = Teldelix.Dalvatia.Defines.GameEventData.RejoinGame;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using System;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.Clients
{
  public class GameHost
  {
    private NetworkManager _network;
    private readonly BoardManager _boardManager;
    private readonly CardManager _cardManager;

    /// <summary>
    /// The host owns this dice manager and passes it to both the game manager and the kicked-player
    /// turn ending, so both use the same dice.
    /// </summary>
    private readonly DiceManager _diceManager = new DiceManager();
    private IGameManager _gameManager;

    /// <summary>
    /// Holds players whose rejoin succeeded but who have not sent PLAYER_READY again. While it is
    /// non-empty, ready events resume players instead of starting the game.
    /// </summary>
    private readonly List<Guid> _rejoiningPlayers = new List<Guid>();
    /// <summary>
    /// Holds the latest non-null response from the game manager, which is replayed to a player who
    /// has just rejoined.
    /// </summary>
    private GameHostResponse _lastGameEvent;

    public GameHost(NetworkManager network, BoardManager boardManager, CardManager cardManager)
    {
      _network = network;
      _boardManager = boardManager;
      _cardManager = cardManager;
    }

    public void StartHosting()
    {
      // The constructor's network only decides whether hosting starts. The subscription itself
      // goes to the GameController singleton's NetworkManager, which replaces the field.
      if (_network != null)
      {
        _gameManager = new DalvatiaGameManager(_boardManager, _cardManager, _diceManager);

        _network = SingletonMonoBehaviour<GameController>.Instance.NetworkManager;
        _network.Subscribe(NetworkEventType.Host, OnHostEvent);
      }
    }

    public void StopHosting()
    {
      // Unsubscribing stops further host events from reaching OnHostEvent. Nulling the manager
      // means StartHosting must run again before hosting can resume.
      _network.Unsubscribe(NetworkEventType.Host, OnHostEvent);
      _gameManager = null;
    }

    public void HandlePlayerKicked(Player player)
    {
      // The game manager is given the current interruptible actions before any turn or bid is
      // processed for the kicked player.
      _gameManager.UpdateInterruptibleActions(Teldelix.Dalvatia.Managers.Game.inst.StateData.InterruptibleActions);
      var stateData = Teldelix.Dalvatia.Managers.Game.inst.StateData;
      // An empty auction store means no auction is running, which OnHostEvent ensures by clearing
      // it after every non-auction, non-rejoin response.
      if(stateData.AuctionData.Count == 0)
      {
          // The check keeps the kicked list free of duplicates if the same player is kicked twice.
          if (!Game.inst.StateData.KickedPlayers.Contains(player.id))
          {
              Game.inst.StateData.KickedPlayers.Add(player.id);
          }
          //if it's the kicked players turn then process the event to make them end their turn
          if (Game.inst.StateData.CurrentPlayersTurn == player.id)
          {
              // Ending the turn here means play does not wait on a player who is gone. The result
              // goes straight to clients instead of through OnHostEvent.
              GameHostResponse results = DalvatiaGameManager.EndPlayerTurn(player, _diceManager, _cardManager, _boardManager, null);
              _network.RaiseEvent(NetworkEventType.Game, results.eventTypeId, results.data, results.playerId);
          }
          _network.RoomProperties = Teldelix.Dalvatia.Managers.Game.inst.StateData.Serialize();
      }
      else
      {
          //if there is an auction check to see if the kicked player would have made a choice
          GameData gameData = new GameData(stateData.AuctionData);
          // The stored auction data is read back with the same keys used when it was saved from an
          // auction response.
          GameEvents.Game game = gameData.GetData<GameEvents.Game>("AUCTION_STATE");
          AuctionData auctionData = gameData.GetAsAuctionData(StateDataKeys.AUCTION_DATA_KEY);

          switch (game)
          {
              case GameEvents.Game.AUCTION_START:
              case GameEvents.Game.AUCTION_UPDATE:
                    // A pass is sent only when the kicked player is the one expected to bid. A
                    // kick at any other point of the auction leaves it unchanged.
                    if(auctionData.currentPlayerBidding.Equals(player.id))
                    {
                        //this player needs to make a choice.
                        //Process bid with a 1 (pass / quit)
                        NetworkEvent evt;
                        Dictionary<string, object> optionalDataFormPlayer = new Dictionary<string, object>();

                        optionalDataFormPlayer.Add(StateDataKeys.AUCTION_DATA_KEY, auctionData.Serialize());
                        optionalDataFormPlayer.Add("PLAYER_CHOICE", 1);

                        evt = new NetworkEvent(optionalDataFormPlayer);
                        evt.EventType = NetworkEventType.Host;
                        evt.PlayerID = player.id;
                        evt.EventID = (int)GameEvents.Host.AUCTION_UPDATE;

                        // Calling the handler directly runs the pass through the normal auction
                        // path: processing, storing auction data, broadcasting and saving room
                        // properties.
                        OnHostEvent(evt);
                    }      
                break;
          }
      }

    }

    private void OnHostEvent(NetworkEvent evt)
    {
      GameHostResponse gameHostResponse = null;

      Player player = null;
      // Events without a player id, such as host-internal ones, leave player null, and the cases
      // below handle null separately.
      if (evt.PlayerID != Guid.Empty)
      {
        player = Teldelix.Dalvatia.Managers.Game.inst.playerManager[evt.PlayerID];
      }

      GameData gameData = new GameData(evt.Data);

      switch ((GameEvents.Host)evt.EventID)
      {
        case GameEvents.Host.PLAYER_READY:
          if (player == null)
          {
            // This player has no data, but sent a ready event.
            break;
          }

          player.isReady = true;

          // Start Game
          // If we are rejoining, don't start the game!
          if (_rejoiningPlayers.Count == 0)
          {
            // Setting this player ready can complete the set, so the game starts on the last
            // player's ready.
            if (Teldelix.Dalvatia.Managers.Game.inst.playerManager.AreAllPlayersReady())
            {
              gameHostResponse = _gameManager.ProcessGameEvent(Teldelix.Dalvatia.Defines.GameEvents.Host.START_GAME, gameData, null);
            }
          }
          else
          {
            // For example, a player accepted through REJOIN_REQUESTED is in the list. Their ready
            // removes them, they receive the players and card piles, and the last event is
            // replayed.
            _rejoiningPlayers.Remove(evt.PlayerID);

            _network.RaiseEvent(NetworkEventType.Game, (int)Teldelix.Dalvatia.Defines.GameEvents.Game.CLIENT_RESUMED_CONNECTION, new Dictionary<string, object> 
              { 
                { StateDataKeys.PLAYERS_KEY, Teldelix.Dalvatia.Managers.Game.inst.playerManager.Serialize() },
                { StateDataKeys.CARD_PILES_KEY, _cardManager.Serialize() }
              }, evt.PlayerID);

            // Then the game event data: the last game event again, so the step that waits on the rejoined player (its turn, a
            // reaction window) goes on; an AI's own step is not played twice.
            if (_lastGameEvent != null && Game.inst.playerManager[_lastGameEvent.playerId]?.isAI != true)
            {
              gameHostResponse = _lastGameEvent;
            }
          }

          break;
        case GameEvents.Host.REJOIN_REQUESTED:
          // Unknown is replaced on every branch below, so it never reaches the client.
          RejoinGame.RejoinResult result = RejoinGame.RejoinResult.Unknown;

          // If PlayerID is null or don't match, Error - Rejoin Successful?  False
          if (player == null)
          {
            result = RejoinGame.RejoinResult.InvalidClientId;
          }
          else if (player.isReady)
          {
            result = RejoinGame.RejoinResult.PlayerAlreadyRejoined;
          }
          else
          {
            result = RejoinGame.RejoinResult.Successful;
            // A game that has ended overrides a success, so a late player learns the result
            // instead of rejoining.
            if (Teldelix.Dalvatia.Managers.Game.inst.isGameOver)
            {
              result = RejoinGame.RejoinResult.GameIsOver;
            }
          }

          gameHostResponse = new GameHostResponse {
            eventTypeId = (int)GameEvents.Game.PLAYER_REJOIN,
            playerId = evt.PlayerID,
            data = new Dictionary<string, object> { { RejoinGame.RESULT, (int)result } }
          };

          // Only a successful rejoin marks the player as rejoining and attaches the player list.
          // Failures send just the result code.
          if (result == RejoinGame.RejoinResult.Successful)
          {
            if (!_rejoiningPlayers.Contains(evt.PlayerID))
            {
              _rejoiningPlayers.Add(evt.PlayerID);
            }

            gameHostResponse.data.Add(StateDataKeys.PLAYERS_KEY, Teldelix.Dalvatia.Managers.Game.inst.playerManager.Serialize());
          }

          break;
        default:
          gameHostResponse = _gameManager.ProcessGameEvent((Teldelix.Dalvatia.Defines.GameEvents.Host)evt.EventID, gameData, player);
          // A null response keeps the earlier event, so a rejoin replay still has something to
          // resend.
          _lastGameEvent = gameHostResponse ?? _lastGameEvent;
          break;
      }

      if (gameHostResponse != null)
      {
        // Hosting stops before the END_GAME broadcast below, and that broadcast still goes out.
        if (gameHostResponse.eventTypeId == (int)Teldelix.Dalvatia.Defines.GameEvents.Game.END_GAME)
        {
          // We need to stop hosting.
          StopHosting();
        }

        switch ((Teldelix.Dalvatia.Defines.GameEvents.Game)gameHostResponse.eventTypeId)
        {
            case GameEvents.Game.AUCTION_START:
            case GameEvents.Game.AUCTION_UPDATE:
                Game.inst.StateData.AuctionData = gameHostResponse.data;
                break;
            // A rejoin answer leaves a running auction as it is.
            case GameEvents.Game.PLAYER_REJOIN:
                break;
            default:
                // Any other response ends a running auction by clearing its stored data.
                Game.inst.StateData.AuctionData.Clear();
                break;
        }

        _network.RaiseEvent(NetworkEventType.Game, gameHostResponse.eventTypeId, gameHostResponse.data, gameHostResponse.playerId);
      }

      // Room properties are rewritten after every event, even one with no response, so the shared
      // state matches the host's state.
      _network.RoomProperties = Teldelix.Dalvatia.Managers.Game.inst.StateData.Serialize();
    }
  }
}
