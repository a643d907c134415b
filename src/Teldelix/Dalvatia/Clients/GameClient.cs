/*
 * Runs one player's side of a networked board game. It subscribes to game and system events from
 * the NetworkManager, keeps shared player and card-pile state in step with each message, and hands
 * each game event to a command object that gets this client and the parsed GameData. Construction
 * only stores the managers, so StartClient must run before any event is handled. The gameplay view
 * is built either at START_GAME or in InitializeGameData after the camera intro, depending on
 * whether someone is casting. One pending interruptible action is shared by the timer callback and
 * RequestToPlayCard, which may each tell the host about it and then clear it.
 */
using Teldelix.Combustion;
using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.Collections;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.Cast;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Modes;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.ViewControllers;
using System;
using UnityEngine;
using GameEvents = Teldelix.Dalvatia.Defines.GameEvents;
using Teldelix.Combustion.Localization;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.Clients {
    public class GameClient
    {
        private NetworkManager _network = null;
        private BoardManager _boardManager = null;
        private GameplayViewController _gameplayView = null;
        private CardManager _cardManager = null;
        private Camera _gameplayCamera = null;
        private CastManager _castManager = null;
        /// <summary>
        /// Pending interruptible action from the last INTERRUPTIBLE_ACTION event, or null when none
        /// is waiting. ProcessInterruptibleLogic sets it, and OnInterruptibleTimerComplete and
        /// RequestToPlayCard clear it.
        /// </summary>
        private InteruptableAction _interuptableAction = null;
        /// <summary>
        /// ID of the latest game event read while listening is not paused. RequestToPlayCard copies
        /// it into every card-play request under GameDefines.Game.CurrentGameEvent.
        /// </summary>
        private Teldelix.Dalvatia.Defines.GameEvents.Game _currentGameEventId;
        /// <summary>
        /// Host flag taken once at construction and only ever set to true afterwards. Comparing it
        /// with the network's live IsHost lets TakeOverHosting fire on the first change from
        /// non-host to host only.
        /// </summary>
        private bool _isTheHost = false;
        /// <summary>
        /// Set by StartClient. The timer callback reads its id, so StartClient must run before any
        /// interruptible action arrives.
        /// </summary>
        private Player _player = null;
        /// <summary>
        /// Auction in progress. It is created at AUCTION_START, gets AUCTION_UPDATE and
        /// AUCTION_COMPLETE, and is nulled when the auction completes.
        /// </summary>
        private AuctionCommand _auctionCommand = null;
        /// <summary>
        /// Open connection dialog: a ConnectionLostCommand for this client's own loss, or its
        /// PlayerDisconnectedCommand subtype for another player. While it is non-null, a further
        /// CLIENT_LOST_CONNECTION opens no second dialog.
        /// </summary>
        private ConnectionLostCommand _connectionLostCommand = null;

        /// <summary>
        /// The network is dereferenced here for its host flag. The cast manager comes from the
        /// GameController singleton, so that singleton must exist before a client is built.
        /// </summary>
        public GameClient(NetworkManager network, BoardManager boardManager, CardManager cardManager) {
            _network = network;
            _boardManager = boardManager;
            _cardManager = cardManager;
            _isTheHost = _network.IsHost;
            _castManager = GameController.Instance.CastManager;
        }

        /// <summary>
        /// Raised with no arguments the first time a Disconnected or LeavingGame system event finds
        /// this client to be network host after it started as a non-host. StopHosting drops all
        /// handlers.
        /// </summary>
        public event Action TakeOverHosting;

        public NetworkManager network {
            get {
                return _network;
            }
        }

        public BoardManager boardManager {
            get {
                return _boardManager;
            }
        }

        public CardManager cardManager {
            get {
                return _cardManager;
            }
        }

        public GameplayViewController gameplayView {
            get {
                return _gameplayView;
            }
        }

        public Camera gameplayCamera {
            get {
                return _gameplayCamera;
            }
        }

        /// <summary>
        /// StopHosting drops all handlers of this event.
        /// </summary>
        public event Action<Guid> PlayerKicked;

        /// <summary>
        /// While true, both network handlers parse each message and then drop it. It is set when
        /// this client itself loses connection, and this class never sets it back to false.
        /// </summary>
        public bool IsNetworkListeningPaused { get; set; }


        /// <summary>
        /// Starts the client: subscribes to game and system notifications from the network
        /// and tells the host that this client is ready.
        /// </summary>
        /// <param name="player"></param>
        public void StartClient(Player player) {
            _player = player;
            // Enables the camera that matches the current casting state before any network event
            // can arrive.
            UpdateGameplayCamera(Game.inst.StateData.IsSomeoneCasting);

            // Subscribed even when the network is null, so casting changes still switch the view
            // mode and the camera.
            Game.inst.StateData.CastingStateChanged += OnCastingChanged;
            if (_network != null) {
                _network.Subscribe(NetworkEventType.Game, OnGameEvent);
                _network.Subscribe(NetworkEventType.System, OnSystemEvent);
                // PLAYER_READY goes out only after both subscriptions are in place, so any game
                // event that follows already has a handler.
                _network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_READY, null);
                Game.inst.sentReadyEvent = true;
            }
        }

        /// <summary>
        /// Full teardown. It drops every external handler of both events, removes the network
        /// subscriptions, disposes the view, detaches from casting changes and releases the cast
        /// manager. UnsubscribeFromNetwork does only the second of these steps.
        /// </summary>
        public void StopHosting() {
            TakeOverHosting = null;
            PlayerKicked = null;
            _network.Unsubscribe(NetworkEventType.Game, OnGameEvent);
            _network.Unsubscribe(NetworkEventType.System, OnSystemEvent);
            Game.inst.sentReadyEvent = false;

            //Destroy the board & UI
            if (_gameplayView != null) {
                _gameplayView.Dispose();
            }

            Game.inst.StateData.CastingStateChanged -= OnCastingChanged;
            _castManager = null;
        }

        /// <summary>
        /// Removes only the two network subscriptions. The casting-change handler, the events and
        /// the view stay in place.
        /// </summary>
        public void UnsubscribeFromNetwork() {
            _network.Unsubscribe(NetworkEventType.Game, OnGameEvent);
            _network.Unsubscribe(NetworkEventType.System, OnSystemEvent);
        }

        /// <summary>
        /// Null players are ignored; the board manager redistributes the passports of any other
        /// player.
        /// </summary>
        public void RedistributePlayerPassports(Player player) {
            if (player != null) {
                _boardManager.RedistributePlayerPassports(player);
            }
        }


        /// <summary>
        /// Runs on every casting-state change. The view switches mode first, then the active camera
        /// is swapped.
        /// </summary>
        private void OnCastingChanged(bool isCasting) {
            if (_gameplayView != null) {
                _gameplayView.SetCastingMode(isCasting);
            }
            UpdateGameplayCamera(isCasting);
        }


        /// <summary>
        /// Finds the camera object tagged for the new state. If no object has that tag, the current
        /// camera stays enabled. Otherwise the previous camera is disabled before the new one is
        /// enabled. Example: entering cast mode disables the non-cast camera and enables the
        /// cast-tagged one.
        /// </summary>
        private void UpdateGameplayCamera(bool isCasting) {
            string tag = isCasting ? GameDefines.Game.CastCameraTag : GameDefines.Game.NonCastCameraTag;
            GameObject camGo = GameObject.FindGameObjectWithTag(tag);
            if (camGo == null) {
                return;
            }

            if (_gameplayCamera != null) {
                _gameplayCamera.enabled = false;
            }

            _gameplayCamera = camGo.GetComponent<Camera>();
            _gameplayCamera.enabled = true;
        }


        /// <summary>
        /// Order matters here. Players are merged first, then card piles, then the sender is
        /// resolved and the playable-card flag is set, and only then is the event dispatched. This
        /// way every command sees updated players and piles.
        /// </summary>
        private void OnGameEvent(NetworkEvent e) {
            GameData gameData = new GameData(e.Data);
            // The data is parsed before this check, but nothing from a paused-time message is
            // applied.
            if (IsNetworkListeningPaused) {
                return;
            }

            // Recorded before dispatch, so a card request made while this event is handled carries
            // this event's ID.
            _currentGameEventId = (GameEvents.Game)e.EventID;

            // A full PLAYERS snapshot is deserialized when present. Only when it is missing is the
            // single player embedded in the message merged.
            if (gameData.ContainsData("PLAYERS")) {
                IDictionary<string, object> data = gameData.GetData<IDictionary<string, object>>("PLAYERS");
                if (data != null) {
                    Game.inst.playerManager.Deserialize(data, true);
                }
            } else if (gameData.Player != null) {
                Game.inst.playerManager.UpdatePlayer(gameData.Player, true);
            }

            // Card piles are skipped on PLAYER_REJOIN. Its case below does nothing, so for that
            // event only player data is refreshed.
            if ((GameEvents.Game)e.EventID != GameEvents.Game.PLAYER_REJOIN && gameData.ContainsData("CARDPILES")) {
                _cardManager.Deserialize(gameData.GetData<IDictionary<string, object>>("CARDPILES"));
            }

            // From here on, gameData.Player is the sender looked up by PlayerID, replacing any
            // player the message embedded. The commands below read it.
            gameData.Player = Game.inst.playerManager[e.PlayerID];

            // Sets the playable-card flag. Most events recompute it from the local player's
            // playable cards, INTERRUPTIBLE_ACTION always clears it, and DICE_ROLLED recomputes it
            // only when the roller is in jail and clears it otherwise. Example: if a jailed player
            // rolls while the local player holds two playable cards, the flag becomes true; the
            // same roll by a free player makes it false.
            if (_gameplayView != null && (GameEvents.Game)e.EventID != GameEvents.Game.INTERRUPTIBLE_ACTION && (GameEvents.Game)e.EventID != GameEvents.Game.DICE_ROLLED) {
                _gameplayView.HasPlayableCard = Game.inst.player.playableCards.Count > 0;
            } else if ((GameEvents.Game)e.EventID == GameEvents.Game.DICE_ROLLED && gameData.Player != null && gameData.Player.inJail) {
                if (_gameplayView != null) {
                    _gameplayView.HasPlayableCard = Game.inst.player.playableCards.Count > 0;
                }
            } else if (_gameplayView != null) {
                _gameplayView.HasPlayableCard = false;
            }

            // Most cases build a fresh command and run it with this client and the parsed data.
            // Only the auction and connection-loss commands are kept in fields, because later
            // events continue them.
            switch ((GameEvents.Game)e.EventID) {
                // Players were already refreshed above, so nothing more is dispatched.
                case GameEvents.Game.PLAYER_REJOIN:
                    break;

                //Game start
                case GameEvents.Game.START_GAME:
                    {
                        // Ends the loading screen and load timer and switches the music to the
                        // main track. It then starts the camera intro, passing InitializeGameData
                        // and this event's data as its callback.
                        if (GameController.Instance.LoadingTransitionManager.IsLoading) {
                            GameController.Instance.LoadingTransitionManager.HideLoading(true);
                        }

                        GameController.Instance.StopLoadIntoGameTimer();

                        GameController.Instance.backgroundMusicSource.Stop();
                        // Play returns the new music source, which is stored so the next Stop
                        // reaches the track now playing.
                        GameController.Instance.backgroundMusicSource = GameController.Instance.AudioManager.Play(GameDefines.Audio.Music.Main, GameDefines.Audio.Channels.MusicChannel, true);
                        GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.CameraIntro, GameDefines.Audio.Channels.GameplaySfxChannel);
                        GameController.Instance.CameraAnimator.PlayCameraIntro(InitializeGameData, gameData);

                        // In casting mode the view is built here with its cast view hidden, and
                        // InitializeGameData reveals it later. Without casting, the view is built
                        // only in InitializeGameData.
                        if (Game.inst.StateData.IsSomeoneCasting) {
                            _gameplayView = new GameplayViewController(_boardManager, _cardManager, this);
                            _gameplayView.SetCastingMode(Game.inst.StateData.IsSomeoneCasting);
                            _gameplayView.StartIntroductionView();
                            _gameplayView.GameplayView.CastViewVisible = false;
                        }

                        //setup the analytics events
                        Dictionary<string, string> attributes = new Dictionary<string, string>();

                        attributes.Add("Count", Game.inst.playerManager.Count.ToString());

                        // Counts humans and AIs to pick the start tag. Example: one human and
                        // three AIs gives Game_Started_AI, and four humans give
                        // Game_Started_Human. Two humans and one AI match neither test and give
                        // Game_Started.
                        int human = 0;
                        int aicount = 0;

                        foreach (Player p in Game.inst.playerManager.Players) {
                            if (p.isAI) {
                                aicount++;
                            }
                            else {
                                human++;
                            }
                        }

                        if (aicount > 0 && human == 1) {
                            LocalyticsManager.TagEvent("Game_Started_AI", attributes);
                        }
                        else if (human > 0 && aicount == 0) {
                            LocalyticsManager.TagEvent("Game_Started_Human", attributes);
                        }
                        else {
                            LocalyticsManager.TagEvent("Game_Started", attributes);
                        }

                        // Starts timing Game_Duration at the moment the game begins.
                        LocalyticsManager.RecordTime("Game_Duration");
                        break;
                    }

                //Game End
                case GameEvents.Game.END_GAME:
                    {
                        // The game-over flag is set before EndGameCommand runs, so the command and
                        // anything it triggers already see the game as over.
                        Game.inst.isGameOver = true;
                        var cmd = new EndGameCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                case GameEvents.Game.INTERRUPTIBLE_ACTION:
                    ProcessInterruptibleLogic(gameData);
                    break;

                //Sent when a player has used a played card
                case GameEvents.Game.CARD_PLAYED:
                    {
                        var cmd = new CardPlayedCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                case GameEvents.Game.PLAYER_JOINED:
                    {
                        var cmd = new PlayerJoinedCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                //Sent when a client advances to the next player's turn
                case GameEvents.Game.PLAYER_TURN_START:
                    {
                        var cmd = new PlayerStartTurnCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                //Sent by the current player when they roll the dice.
                case GameEvents.Game.DICE_ROLLED:
                    {
                        var cmd = new RollDiceCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                //Sent by a player to use the sneakyswapper card
                case GameEvents.Game.SNEAKY_SWAPPER_USED:
                    {
                        var cmd = new SneakySwapperUsedCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                case GameEvents.Game.MOVE_TO_LOCATION:
                    {
                        var cmd = new MoveToLocationCommand();
                        cmd.Execute(this, gameData);
                        break;
                    }

                //Sent by the current player when they buy the current location
                case GameEvents.Game.PURCHASE_LOCATION: {
                        var cmdlb = new LocationBoughtCommand();
                        cmdlb.Execute(this, gameData);
                        break;
                    }

                //Sent when a player changes the purchase price of a passport.
                case GameEvents.Game.PURCHASE_PRICE_CHANGE:
                    {
                        var cmdlb = new PurchasePriceChangeCommand();
                        cmdlb.Execute(this, gameData);
                        break;
                    }

                //Sent by the player when they land on a passport and pay the visitor fee.
                case GameEvents.Game.VISITOR_FEE_PAID: {
                        var cmdvf = new VisitorFeePaidCommand();
                        cmdvf.Execute(this, gameData);
                        break;
                    }

                case GameEvents.Game.PAY_VISITOR_FEE:
                    {
                        var cmdvf = new PayVisitorFeeCommand();
                        cmdvf.Execute(this, gameData);
                        break;
                    }

                //Sent when a player throws a dice double or uses the gotojail card and need to be sent to Monopol-Airways.
                case GameEvents.Game.GO_DIRECTLY_TO_JAIL: {
                        var cmdgtj = new GotoJailCommand();
                        cmdgtj.Execute(this, gameData);
                        break;
                    }

                //Sent when a player pays the bribe to get out of jail
                case GameEvents.Game.GET_OUT_OF_JAIL:
                    {
                        var cmdgtj = new GetOutOfJailCommand();
                        cmdgtj.Execute(this, gameData);
                        break;
                    }

                //Sent when the current player is unable to purchase the location, and it needs to be put up for Auction
                case GameEvents.Game.AUCTION_START:
                    {
                        // A new AUCTION_START replaces any earlier auction command without
                        // completing it.
                        _auctionCommand = new AuctionCommand();
                        _auctionCommand.Execute(this, gameData);
                        break;
                    }

                //Sent when a bid has been placed on the current Location being auctioned off
                case GameEvents.Game.AUCTION_UPDATE:
                    {
                        // Updates that arrive while no auction is open are dropped.
                        if (_auctionCommand != null) {
                            _auctionCommand.UpdateAuction(gameData);
                        }
                        break;
                    }

                //Sent when the auction has completed and the location can be awarded to the Player.
                case GameEvents.Game.AUCTION_COMPLETE:
                    {
                        if (_auctionCommand != null) {
                            _auctionCommand.CompleteAuction(gameData);
                            // Cleared after completion, so later updates or completions for the
                            // finished auction are ignored.
                            _auctionCommand = null;
                        }
                        break;
                    }

                //Sent when a player has activated the E-Transfer card and had a location move with them.
                case GameEvents.Game.E_TRANSFER:
                    {
                        // Unlike the other commands, this one takes the sender's ID in its
                        // constructor.
                        var cmd = new ETransferCommand(e.PlayerID);
                        cmd.Execute(this, gameData);
                        break;
                    }

                //Sent from a client when a timeout is detected on the current player
                //And that player cannot be reconnected with.
                case GameEvents.Game.CLIENT_LOST_CONNECTION: {
                        // Runs only while no connection dialog is open. A repeated report of a
                        // loss, such as the one a new host sends from OnSystemEvent, therefore
                        // opens no second dialog.
                        if (_connectionLostCommand == null) {
                            // Game is paused but _This_ clients HUD remains unpaused.  
                            Game.inst.Paused.Call(true);
                            Player player = Game.inst.playerManager[e.PlayerID];
                            if (player != null) {
                                player.isReady = false;
                                // The local player gets the reconnect dialog and stops processing
                                // network events. Any other player gets the disconnected-player
                                // dialog. In both cases the lost player's serialized data is put
                                // under PLAYER for the command.
                                _connectionLostCommand = _network.IsThisMe(e.PlayerID) ? new ConnectionLostCommand() : new PlayerDisconnectedCommand();
                                if (_network.IsThisMe(e.PlayerID)) {
                                    IsNetworkListeningPaused = true;
                                }
                                gameData.SetData<Dictionary<string, object>>("PLAYER", player.Serialize());
                                _connectionLostCommand.Execute(this, gameData);
                            }
                        }
                        break;
                    }

                case GameEvents.Game.CLIENT_KICKED:
                    {
                        // Unpauses the game and closes any open connection dialog before the view
                        // reacts to the kicked player's ID.
                        Game.inst.Paused.Call(false);
                        if (_connectionLostCommand != null) {
                            _connectionLostCommand.CloseDialog();
                            _connectionLostCommand = null;
                        }

                        _gameplayView.GameplayView.OnClientKicked(e.PlayerID);
                        break;
                    }

                //Lost client has reconnected with the game.
                case GameEvents.Game.CLIENT_RESUMED_CONNECTION:
                    {
                        // Every client unpauses, but only the client that reconnected reloads the
                        // full player and card state carried by the event.
                        Game.inst.Paused.Call(false);
                        LocalyticsManager.TagEvent("Error_PlayerReconnected");

                        if (_network.IsThisMe(e.PlayerID)) {
                            if (gameData.ContainsData("PLAYERS")) {
                                IDictionary<string, object> data = gameData.GetData<IDictionary<string, object>>("PLAYERS");
                                Game.inst.playerManager.Deserialize(data, false);
                                // Listeners are told about every player, then the board is
                                // resynced to the reloaded data.
                                Game.inst.playerManager.ForceNotifyUpdateAllPlayers();
                                _boardManager.SyncBoardWithPlayerData();
                            }

                            if (gameData.ContainsData("CARDPILES")) {
                                IDictionary<string, object> cardPiles = gameData.GetData<IDictionary<string, object>>("CARDPILES");
                                _cardManager.Deserialize(cardPiles);
                            }
                        }

                        //Received for every player in game.
                        if (_connectionLostCommand != null) {
                            _connectionLostCommand.CloseDialog();
                            _connectionLostCommand = null;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Stores the action for later answers and resolves the triggering card. It then shows a
        /// HUD message that depends on whether the local player is the source, a target or a
        /// bystander, and starts or restarts the response timer.
        /// </summary>
        private void ProcessInterruptibleLogic(GameData gameData) {
            _interuptableAction = gameData.GetAsInteruptableAction("INTERRUPTIBLE_DATA");

            Card card = null;
            // The action's card type is cast to an int card ID. A value of -1 skips the lookup and
            // leaves card null.
            int actcardid = (int)_interuptableAction.cardActionType;

            if (actcardid != -1) {
                card = cardManager.GetCardByID(actcardid);
                if (card != null) {

                    // By default, will call CloseCommandView only for the active card view.
                    if (card.ChangesView) {
                        ChangeViewByCard(card);
                    }

                    // Not every player has this card, so this should stop the dialog showing.
                    if (card.PlayableCards.Length == 0 && card.CardType == Card.eCardType.Chance) {
                        OnInterruptibleTimerComplete();
                        return;
                    }
                }
            }

            // Only the first target is used. The source sees a positive message, that target a
            // negative one naming the source, and everyone else a neutral one naming both players.
            Player sourcePlayer = Game.inst.playerManager[_interuptableAction.sourcePlayerId];
            switch (_interuptableAction.actionType) {
                case InteruptableAction.eInteruptableActionType.SneakySwapper:
                    if (_interuptableAction.targetPlayers.Count > 0) {
                        Player playerA = sourcePlayer;
                        Player playerB = Game.inst.playerManager[_interuptableAction.targetPlayers[0]];
                        if (Game.inst.player == playerA) {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_USE_SNEAKYSWAPPER_SELF);
                            _gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                        }
                        else if (Game.inst.player == playerB) {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_USE_SNEAKYSWAPPER_TARGET,
                                new Token("player", playerA.name));
                            _gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);
                        }
                        else {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_USE_SNEAKYSWAPPER_PARTY,
                                new Token("player", playerA.name), new Token("target", playerB.name));
                            _gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                        }
                    }
                    break;
                case InteruptableAction.eInteruptableActionType.CardPlayed:
                    // CardPlayed messages are shown only for Dalvatia-type cards. A target gets
                    // the warning unless the card's condition is BuyStamp, in which case it gets
                    // the bystander message.
                    if (card != null && card.CardType == Card.eCardType.Dalvatia) {
                        if (Game.inst.player.id == sourcePlayer.id) {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_CARD_PLAYED_SELF);
                            _gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                        }
                        else if (_interuptableAction.targetPlayers.Contains(Game.inst.player.id) && card.Condition != CardCondition.BuyStamp) {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_CARD_PLAYED_TARGET,
                                new Token("player", sourcePlayer.name));
                            _gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);
                        }
                        else {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_CARD_PLAYED_PARTY,
                                new Token("player", sourcePlayer.name));
                            _gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                        }
                    }
                    break;
            }

            // The completion handler is attached only when the view has no timer yet, so one timer
            // does not carry the handler twice.
            if (gameplayView.Timer == null) {
                gameplayView.StartTimer(_interuptableAction.waitTime, card, sourcePlayer);
                gameplayView.Timer.TimerComplete += OnInterruptibleTimerComplete;
            }
            else {
                gameplayView.StartTimer(_interuptableAction.waitTime, card, sourcePlayer);
            }
        }

        /// <summary>
        /// Closes the command view for any card that changes the view; the card itself is not
        /// consulted.
        /// </summary>
        private void ChangeViewByCard(Card card) {
            _gameplayView.CloseCommandView(true);
        }

        /// <summary>
        /// Declines the pending action. It clears the local player's playable cards, detaches from
        /// and closes the timer, and sends response 0 with the action's id. The early return makes
        /// a call with no pending action do nothing.
        /// </summary>
        private void OnInterruptibleTimerComplete() {
            if (_interuptableAction == null) {
                return;
            }

            Game.inst.playerManager.ClearPlayerPlayableCards(_player.id, true);

            if (gameplayView.Timer != null) {
                gameplayView.Timer.TimerComplete -= OnInterruptibleTimerComplete;
                gameplayView.CloseTimer();
            }

            // Response 0 declines; RequestToPlayCard sends 1 for the same id.
            Dictionary<string, object> data = new Dictionary<string, object> {
                {"INTERRUPTIBLE_ID" , _interuptableAction.id.ToString()},
                {"INTERRUPTIBLE_RESPONSE", 0}
            };

            //Respondee needs to contain the current player.
            if (_interuptableAction.waitingOnPlayers.Contains(_player.id) || _interuptableAction.waitingOnPlayers.Count == 0) {
                // The action is cleared locally whether or not this response is sent.
                network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.INTERRUPTIBLE_ACTION_RESPONSE, data);
            }

            _interuptableAction = null;
            gameplayView.HasPlayableCard = false;
        }

        /// <summary>
        /// Adds to the caller's dictionary the pending action's id and response 1 when an action is
        /// pending, and always the current game event ID. It then sends REQUEST_PLAY_CARD to the
        /// host through the GameController's network manager. Dictionary.Add throws if the caller
        /// already set any of these keys. Clearing the action makes a later timer completion return
        /// without responding.
        /// </summary>
        public void RequestToPlayCard(Dictionary<string, object> data) {
            if (_interuptableAction != null) {
                data.Add("INTERRUPTIBLE_ID", _interuptableAction.id.ToString());
                data.Add("INTERRUPTIBLE_RESPONSE", 1);
            }

            data.Add(GameDefines.Game.CurrentGameEvent, _currentGameEventId);

            GameController.Instance.NetworkManager.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.REQUEST_PLAY_CARD, data);

            _interuptableAction = null;
            gameplayView.HasPlayableCard = false;
        }

        /// <summary>
        /// Callback of the START_GAME camera intro. It builds nothing if the data has no card piles
        /// or they fail to deserialize. Otherwise it builds the view when nobody is casting, or
        /// reveals and animates in the cast view built at START_GAME. It then notifies all players
        /// and starts the first turn from the same data.
        /// </summary>
        private void InitializeGameData(GameData gameData) {          
            if (!gameData.ContainsData("CARDPILES")) {
                return;
            }

            IDictionary<string, object> data = gameData.GetData<IDictionary<string, object>>("CARDPILES");
            if (data == null) {
                return;
            }
            if (!cardManager.Deserialize(data)) {
                return;
            }

            if (!Game.inst.StateData.IsSomeoneCasting) {
                _gameplayView = new GameplayViewController(_boardManager, _cardManager, this);
                _gameplayView.SetCastingMode(Game.inst.StateData.IsSomeoneCasting);
                _gameplayView.StartIntroductionView();
            }
            else {
                _gameplayView.GameplayView.CastViewVisible = true;
                _gameplayView.GameplayView.TriggerCastViewAnimateIn();
            }

            Game.inst.playerManager.ForceNotifyUpdateAllPlayers();

            var cmd = new PlayerStartTurnCommand();
            cmd.Execute(this, gameData);
        }

        /// <summary>
        /// Handles connection-state system events, reading the state from the data under the
        /// ClientState key. Events with ID 1 return before any data is parsed.
        /// </summary>
        private void OnSystemEvent(NetworkEvent evt) {

            if (evt.EventID == 1) {
                return;
            }

            var gameData = new GameData(evt.Data);
            if (IsNetworkListeningPaused) {
                return;
            }

            ClientState clientState = gameData.GetData<ClientState>(SystemEventData.ClientState.State);
            switch (clientState) {
                //When a client is detected as Disconnected we need to pause the game, 
                //and request that the disconnecting player be kicked if too much time has elapsed.

                //The player id contained within is that of the 'destination' player - the player the connection was lost to.
                case ClientState.Disconnected:
                    {
                        // Marks the lost player not ready before anything else runs.
                        Player player = Game.inst.playerManager[evt.PlayerID];
                        player.isReady = false;

                        // Game is paused but _This_ clients HUD remains unpaused.  
                        Game.inst.Paused.Call(true);                        

                        // If this client is the one that lost its connection, it opens its own
                        // reconnect dialog and stops processing further network events.
                        if (_network.IsThisMe(evt.PlayerID)) {
                            // Another player's dialog is closed first; nothing closes it after this client rejoins.
                            if (_connectionLostCommand != null) {
                                _connectionLostCommand.CloseDialog();
                            }
                            _connectionLostCommand = new ConnectionLostCommand();
                            IsNetworkListeningPaused = true;
                            gameData.SetData<Dictionary<string, object>>("PLAYER", player.Serialize());
                            _connectionLostCommand.Execute(this, gameData);
                        }
                        else {
                            // For another player's loss, this client shows the disconnected-player
                            // dialog carrying the lost player's serialized data.
                            _connectionLostCommand = new PlayerDisconnectedCommand();
                            gameData.SetData<Dictionary<string, object>>("PLAYER", player.Serialize());
                            _connectionLostCommand.Execute(this, gameData);
                            // When this client has become the network host after a disconnect, it
                            // takes over hosting once, firing TakeOverHosting only on the first
                            // change, then sends CLIENT_LOST_CONNECTION with the lost player's data
                            // to that player.
                            if (_network.IsHost) {
                                if (_isTheHost == false) {
                                    _isTheHost = true;
                                    if (TakeOverHosting != null) {
                                        TakeOverHosting();
                                    }
                                }
                                _network.RaiseEvent(NetworkEventType.Game, (int)GameEvents.Game.CLIENT_LOST_CONNECTION, new Dictionary<string, object>(){
                                    { "PLAYER", player.Serialize() }
                                }, evt.PlayerID);
                            }
                        }
                    }
                    break;

                // Kick requests need no client-side action here.
                case ClientState.KickClient:
                    break;
                // The leaving client returns to menu mode. Every other client only checks whether
                // it has become host, firing TakeOverHosting once as in the Disconnected case.
                case ClientState.LeavingGame:
                    {
                        // Remaining players always stay on their board mode view.

                        // If local player is leaving game.
                        if (_network.IsThisMe(evt.PlayerID)) {
                            GameController.Instance.ModeManager.ChangeMode<MenuMode>();                            
                        }

                        // If another player is leaving the game.
                        if (_network.IsThisMe(evt.PlayerID) == false) {
                            Player player = Game.inst.playerManager[evt.PlayerID];

                            // If we are the host of the game.
                            if (_network.IsHost && _isTheHost == false) {
                                _isTheHost = true;
                                if (TakeOverHosting != null) {
                                    TakeOverHosting();
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false for an unknown ID. Otherwise it removes the player and recomputes casting
        /// mode from both the shared state and the remaining players, and the view and camera
        /// follow that mode. The removed player's passports are then redistributed through the
        /// Player reference taken before removal.
        /// </summary>
        private bool RemovePlayerFromGame(Guid playerId) {
            if (!Game.inst.playerManager.Exists(playerId)) {
                return false;
            }

            Player player = Game.inst.playerManager[playerId];
            Game.inst.playerManager.RemovePlayer(playerId);

            bool castingMode = Game.inst.StateData.IsSomeoneCasting || Game.inst.playerManager.AreAnyPlayersCasting();
            gameplayView.SetCastingMode(castingMode);
            UpdateGameplayCamera(castingMode);
            RedistributePlayerPassports(player);
            return true;
        }
    }
}
