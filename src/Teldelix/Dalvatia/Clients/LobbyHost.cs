using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Networking;
using System;
using System.Collections.Generic;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Cast;
using Teldelix.Combustion.Utilities;

namespace Teldelix.Dalvatia.Clients
{
  /// <summary>
  /// Host side of the lobby: owns token choices, AI players, join and leave, and the start request,
  /// and broadcasts the player list after each change.
  /// </summary>
  public class LobbyHost
  {
    private NetworkManager _network;

    public LobbyHost(NetworkManager network)
    {
      _network = network;
    }

    public void StartHosting()
    {
      if (_network != null)
      {
        // Same swap as GameHost: a non-null argument is replaced by the GameController's network
        // manager.
        _network = SingletonMonoBehaviour<GameController>.Instance.NetworkManager;
        
        _network.Subscribe(NetworkEventType.Host, OnHostEvent);
        _network.Subscribe(NetworkEventType.System, OnSystemEvent);
      }
    }
    
    public void StopHosting()
    {
      _network.Unsubscribe(NetworkEventType.Host, OnHostEvent);
      _network.Unsubscribe(NetworkEventType.System, OnSystemEvent);
    }

    private void OnHostEvent(NetworkEvent e)
    {
      if (e.EventType != NetworkEventType.Host)
        return;

      switch ((Teldelix.Dalvatia.Defines.GameEvents.Host)e.EventID)
      {
        case Teldelix.Dalvatia.Defines.GameEvents.Host.REQUEST_SELECT_TOKEN:
         
          // Unboxing throws if TOKEN is missing or not a boxed int.
          int newToken = (int)e.Data["TOKEN"];
          // A token held by anyone, the requester included, ends the request with no reply.
          foreach (var p in Game.inst.playerManager.Players)
          {
            if (p.tokenIndex == newToken)
              return;
          }

          // The indexer result is used without a null check.
          Player selTokenPlayer = Game.inst.playerManager[e.PlayerID];
          selTokenPlayer.tokenIndex = newToken;
          selTokenPlayer.name = SingletonMonoBehaviour<GameController>.Instance.GetPlayerName(newToken);

          var tags = new Dictionary<string, string>();
          tags.Add("Token_ID", newToken.ToString());
          LocalyticsManager.TagEvent("Lobby_TokenSelected", tags);

          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.TOKENS_UPDATED, new Dictionary<string, object> { { StateDataKeys.PLAYERS_KEY, Game.inst.playerManager.Serialize() } }, e.PlayerID);
   
          break;

        case Teldelix.Dalvatia.Defines.GameEvents.Host.REQUEST_DESELECT_TOKEN:
           LocalyticsManager.TagEvent("Lobby_TokenDeSelected");
          Player desTokenPlayer = Game.inst.playerManager[e.PlayerID];
          desTokenPlayer.name = string.Empty;
          // -1 means no token, which blocks start in LobbyClient.DetermineCanStart.
          desTokenPlayer.tokenIndex = -1;

          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.TOKENS_UPDATED, new Dictionary<string, object> { { StateDataKeys.PLAYERS_KEY, Game.inst.playerManager.Serialize() } }, e.PlayerID);
          break;

        case Teldelix.Dalvatia.Defines.GameEvents.Host.REQUEST_SELECT_AI:
          var aiToken = (int)e.Data["TOKEN"];
          // Make sure the token is free, first
          foreach (var p in Game.inst.playerManager.Players)
          {
            if (p.tokenIndex == aiToken)
              return;
          }

          // Then create the player
          var aiPlayer = CreateNewPlayer(Guid.NewGuid(), true);
          aiPlayer.tokenIndex = aiToken;

          // Then get the name
          aiPlayer.name = SingletonMonoBehaviour<GameController>.Instance.GetPlayerName(aiToken);

          // Add him to the thing
          Game.inst.playerManager.AddPlayer(aiPlayer);

          // Notify everyone the player was added
          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.PLAYER_JOINED, Game.inst.playerManager.Serialize());
          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.TOKENS_UPDATED, new Dictionary<string, object> { { StateDataKeys.PLAYERS_KEY, Game.inst.playerManager.Serialize() } }, aiPlayer.id);
          break;

        case Teldelix.Dalvatia.Defines.GameEvents.Host.REQUEST_DESELECT_AI:
          var aiRemToken = (int)e.Data["TOKEN"];

          Guid quitAiId = Guid.Empty;
          // No break, so the last match wins. Select checks keep tokens unique.
          foreach (var p in Game.inst.playerManager.Players)
          {
            if (p.tokenIndex == aiRemToken)
              quitAiId = p.id;
          }

          // This should never be empty, if we get the event... but if we do.. we want to ignore it.
          if (quitAiId == Guid.Empty)
            return;

          // Remove the guy
          Game.inst.playerManager.RemovePlayer(quitAiId);

          // PLAYER_LEFT goes first so clients drop the AI before the token list is refreshed.
          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.PLAYER_LEFT, Game.inst.playerManager.Serialize(), quitAiId);
          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.TOKENS_UPDATED, new Dictionary<string, object> { { StateDataKeys.PLAYERS_KEY, Game.inst.playerManager.Serialize() } }, e.PlayerID);
          break;

        // A phone that loads the game faster than the host is ready before the game host listens.
        case Teldelix.Dalvatia.Defines.GameEvents.Host.PLAYER_READY:
          Game.inst.playerManager[e.PlayerID].isReady = true;
          break;

        case Teldelix.Dalvatia.Defines.GameEvents.Host.REQUEST_START_GAME:

          // Not local, need to double check he's not alone
          if (!_network.IsLocal)
          {
            bool alone = false;
            Guid newHostId = Guid.Empty;
            // Ends as this client's own player id when present.
            foreach (var p in Game.inst.playerManager.Players)
            {
              // Save off the new guid
              if (_network.IsThisMe(p.id))
                newHostId = p.id;
              
              // True as soon as any other human is present.
              if (!p.isAI && !_network.IsThisMe(p.id))
              {
                alone = true;
              }
            }

            // We are alone, we need to disconnect from this guy, and connect locally
            if (!alone)
            {
              // Reconnects over a local connection before START_GAME is raised, so the start goes
              // out on the new connection.
              _network.SwitchClientType(Networking.NetworkFactory.ConnectionType.LOCAL);
              _network.Connect(SingletonMonoBehaviour<GameController>.Instance.ConnectionData);

              // Save off the old host as the player id
              if (newHostId != Guid.Empty)
                Game.inst.playerId = newHostId;
          }
          }
          // Start up the game
          _network.RaiseEvent(NetworkEventType.Lobby, (int)Teldelix.Dalvatia.Defines.GameEvents.Lobby.START_GAME, e.PlayerID);
          break;

        case Teldelix.Dalvatia.Defines.GameEvents.Host.CAST_REQUESTED:
          GameData data = new GameData(e.Data);
          Player p2 = Game.inst.playerManager[e.PlayerID];
          DalvatiaGameManager.RequestCasting(p2, data);
          // Written after the casting request so the room properties hold its result.
          _network.RoomProperties = Game.inst.StateData.Serialize();
          break;
      }
    }

    private void OnSystemEvent(NetworkEvent e)
    {
      if (e.EventID != (int)SystemEvent.ClientStateChanged)
        return;

      // We only care about connection type events
      GameData data = new GameData(e.Data);
      ClientState state = data.GetData<ClientState>(SystemEventData.ClientState.State);
      switch (state)
      {
        case ClientState.Disconnecting:
        case ClientState.Disconnected:
          // Unknown ids are ignored, so Disconnecting followed by Disconnected removes the player
          // and sends PLAYER_LEFT once.
          if (!Game.inst.playerManager.Exists(e.PlayerID))
            return;

          Game.inst.playerManager.RemovePlayer(e.PlayerID);

          // Only send the opposite event... if we are the one who left, don't send
          if (!_network.IsThisMe(e.PlayerID))
          {
            _network.RaiseEvent(NetworkEventType.Lobby, (int)GameEvents.Lobby.PLAYER_LEFT, Game.inst.playerManager.Serialize(), e.PlayerID);
          }
          break;

        case ClientState.JoinedGame:
          // If we already have this player, don't add them
          if (Game.inst.playerManager.Exists(e.PlayerID))
            return;

          // Check if the lobby is full
          if (Game.inst.playerManager.Count >= 4)
          {
            // We don't care if this fails, that just means that the guy left before we rejected him.
            _network.RaiseEvent(NetworkEventType.Lobby, (int)GameEvents.Lobby.ROOM_FULL, e.PlayerID);
            return;
          }

          Player xpl = CreateNewPlayer(e.PlayerID, false);
           Game.inst.playerManager.AddPlayer(xpl);

          _network.RaiseEvent(NetworkEventType.Lobby, (int)GameEvents.Lobby.PLAYER_JOINED, Game.inst.playerManager.Serialize());
          break;
      }
    }

    private Player CreateNewPlayer(Guid guid, bool isAi)
    {
      Player xpl = new Player
      {
        id = guid,
        isAI = isAi,
        // We don't co-opt this yet, that is only used during gameplay
        turnIndex = Game.inst.playerManager.GetNextAvailableTurnIndex()
      };
      // Every new player, human or AI, starts at position 0.
      xpl.PositionId = 0;

      return xpl;
    }
  }
}
