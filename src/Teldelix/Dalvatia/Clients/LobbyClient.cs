/*
 * Keeps a lobby member's view of the players in step with the host: it listens for Lobby, Game and
 * System events, updates the shared player manager from their data and raises C# events for the
 * UI. StartClient subscribes, and when casting it also asks the host to cast. StopHosting removes
 * all listeners and unsubscribes. After each change to the player list, DetermineCanStart works
 * out again whether the game may start, and it raises CanStart only when that answer changes.
 * RequestStartGame asks the host to start; the host's START_GAME lobby event then saves the client
 * id and room name and raises StartGame.
 */
using Teldelix.Dalvatia.Networking;
using System;
using System.Collections.Generic;
using Teldelix.Dalvatia.Cast;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Models;

namespace Teldelix.Dalvatia.Clients
{
  public class LobbyClient
  {
    public event Action StartGame;
    public event Action<Guid> Disconnected;
    public event Action<Guid> LeftGame;
    public event Action UpdateTokenSelections;
    public event Action<int> UpdatePlayerCount;
    public event Action<bool> CanStart;
    public event Action LobbyFull;

    private Player _player;
    private CastManager _castManager;
    private readonly NetworkManager _network;
    private bool _canStart;
    /// <summary>
    /// Set by RequestStartGame when no other human is present; once it is set, LeftGame is no
    /// longer raised for the Connected or LeavingGame states.
    /// </summary>
    private bool _swtichedClients;

    public LobbyClient(NetworkManager network)
    {
      _network = network;
    }

    /// <summary>
    /// Subscribes only when a network manager was given; _castManager must then be non-null,
    /// because IsCasting is read.
    /// </summary>
    public void StartClient(Player player, CastManager castManager)
    {
      _player = player;
      _castManager = castManager;

      if (_network != null)
      {
        _network.Subscribe(NetworkEventType.Lobby, OnLobbyEvent);
        _network.Subscribe(NetworkEventType.Game, OnGameEvent);
        _network.Subscribe(NetworkEventType.System, OnSystemEvent);

        if(_castManager.IsCasting)
        {
            _network.RaiseEvent(NetworkEventType.Host, (int)Teldelix.Dalvatia.Defines.GameEvents.Host.CAST_REQUESTED, new Dictionary<string, object> 
            { 
                { StateDataKeys.CAST_ACTION_KEY, (int)CastingAction.IsCasting } // Send Cast Data
            });
        }
      }
    }

    /// <summary>
    /// Listeners are cleared before unsubscribing, so no UI handler stays attached after this
    /// returns.
    /// </summary>
    public void StopHosting()
    {
      StartGame = null;
      Disconnected = null;
      LeftGame = null;
      UpdateTokenSelections = null;
      UpdatePlayerCount = null;
      CanStart = null;
      LobbyFull = null;

      _network.Unsubscribe(NetworkEventType.Game, OnGameEvent);
      _network.Unsubscribe(NetworkEventType.Lobby, OnLobbyEvent);
      _network.Unsubscribe(NetworkEventType.System, OnSystemEvent);
    }

    private void OnSystemEvent(NetworkEvent e)
    {
      if (e.EventType != NetworkEventType.System)
        return;

      switch((SystemEvent)e.EventID)
      {
        case SystemEvent.ClientStateChanged:
          GameData data = new GameData(e.Data);
          ClientState state = data.GetData<ClientState>(SystemEventData.ClientState.State);
          switch(state)
          {
            case ClientState.Disconnected:
                if (Disconnected != null)
                    Disconnected(e.PlayerID);
             break;
            case ClientState.Connected:
            // A Connected state is treated the same as leaving the game.
            case ClientState.LeavingGame:
              if (!_swtichedClients && LeftGame != null)
                LeftGame(e.PlayerID);
              break;
          }
          break;
      }
    }

    private void OnGameEvent(NetworkEvent e)
    {
      if (e.EventType != NetworkEventType.Game)
        return;

      GameEvents.Game type = (GameEvents.Game)e.EventID;
      switch (type)
      {
        case GameEvents.Game.CLIENT_LOST_CONNECTION:
          // A lost connection removes the player locally, then refreshes the token view, the start
          // check and the count, in that order.
          Game.inst.playerManager.RemovePlayer(e.PlayerID);

          if (UpdateTokenSelections != null)
            UpdateTokenSelections();

          DetermineCanStart();

          if (UpdatePlayerCount != null)
            UpdatePlayerCount(Game.inst.playerManager.Count);
          break;
      }
    }

    private void OnLobbyEvent(NetworkEvent e)
    {
      switch ((GameEvents.Lobby)e.EventID)
      {
        case GameEvents.Lobby.TOKENS_UPDATED:
          GameData gameData = new GameData(e.Data);

          Game.inst.playerManager.Deserialize(gameData.GetData<IDictionary<string, object>>(StateDataKeys.PLAYERS_KEY), false);

          if (UpdateTokenSelections != null)
            UpdateTokenSelections();

          DetermineCanStart();
          break;

        case GameEvents.Lobby.PLAYER_JOINED:
          if (e.Data != null)
          {
            foreach (var kvp in e.Data)
            {
              // Each key is a player id string and each value is that player's data; the Guid
              // constructor throws on a key that is not in Guid format.
              Guid playerId = new Guid(kvp.Key);
              // If we already have this player, don't add them
              if (Game.inst.playerManager.Exists(playerId))
                continue;

              Player xpl = new Player(kvp.Value as IDictionary<string, object>);
              Game.inst.playerManager.AddPlayer(xpl);
            }

            if (UpdateTokenSelections != null)
              UpdateTokenSelections();

            if (UpdatePlayerCount != null)
              UpdatePlayerCount(Game.inst.playerManager.Count);
          }

          // We should have all the players in the players manager as well now, so let's validate
          DetermineCanStart();
          break;

        case GameEvents.Lobby.PLAYER_LEFT:

          // The data here is the host's whole serialized player list, not a single entry.
          Game.inst.playerManager.Deserialize(e.Data, false);

          if (UpdateTokenSelections != null)
            UpdateTokenSelections();

          DetermineCanStart();

          if (UpdatePlayerCount != null)
            UpdatePlayerCount(Game.inst.playerManager.Count);

          if (LeftGame != null)
            LeftGame(e.PlayerID);
          break;

        case GameEvents.Lobby.START_GAME:
          DispatchStartGame();
          break;

        case GameEvents.Lobby.ROOM_FULL:
          // Only the client that was turned away reacts to a full room.
          if (_network.IsThisMe(e.PlayerID) && LobbyFull != null)
            LobbyFull();
          break;
      }
    }

    public void RequestStartGame()
    {
      if(!_network.IsLocal)
      {
        // alone becomes true as soon as a non-AI player other than this client is found; the flag
        // is set only when none is found, for example when this client is playing with two AI
        // players.
        bool alone = false;
        foreach (var p in Game.inst.playerManager.Players)
        {
          if (!p.isAI && !_network.IsThisMe(p.id))
          {
            alone = true;
            break;
          }
        }

        if (!alone)
          _swtichedClients = true;
      }

      _network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.REQUEST_START_GAME);
    }

    private void DispatchStartGame()
    {
      Game.inst.ClientId = _network.ClientId;
      Game.inst.LastRoomName = _network.RoomName;

      if (StartGame != null)
        StartGame();
    }

    /// <summary>
    /// Start is allowed only when every player has a token (tokenIndex not -1) and the count
    /// reaches the minimum. For example, three players with one still at -1 gives false.
    /// </summary>
    private void DetermineCanStart()
    {
      bool ourCanStart = true;
      foreach (var p in Game.inst.playerManager.Players)
      {
        if (p.tokenIndex == -1)
        {
          ourCanStart = false;
          break;
        }
      }

      // Need at least 2 player for a game
      if (Game.inst.playerManager.Players.Count < Teldelix.Dalvatia.Managers.DalvatiaGameManager.MIN_NUM_OF_PLAYERS_FOR_GAME_PLAY)
      {
        ourCanStart = false;
      }

      // _canStart starts out false, so the first true result raises CanStart, while a first false
      // result does not.
      if (ourCanStart == _canStart)
        return;

      _canStart = ourCanStart;
      if (CanStart != null)
        CanStart(_canStart);
    }
  }
}
