/*
 * Runs a networked game session. LoadAssets starts a background thread that flushes outgoing
 * network commands, flags the game as in progress, starts a GameHost when this device is host, and
 * requests the game asset group. When the assets arrive, OnAssetsLoaded builds tokens, the board,
 * the card data, the local GameClient and the AiClient, then marks the mode ready. A load timeout
 * before that point makes the asset callback do nothing and shows a modal that leads back to the
 * menu. The client can ask this mode to take over hosting or to pass a kicked player to the host.
 * OnDispose stops the thread, shuts down host, client and AI, clears UI layers, assets and game
 * data, and disconnects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading;

using Teldelix.Combustion;
using Teldelix.Combustion.Input;
using Teldelix.Combustion.Modes;
using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.UI;

using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Modals;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Gameplay.Cards;
using Teldelix.Dalvatia.Clients;

using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Behaviours;

namespace Teldelix.Dalvatia.Modes
{
    public sealed class GameMode : Mode
    {
        private GameController _gameController = null;
        private NetworkManager _network = null;
        private GameHost _gameHost =  null;
        private GameClient _gameClient = null;
        private AiClient _gameAi = null;
        private BoardManager _boardManager = null;
        private CardManager _cardManager = null;
        private AssetGroup _gameAssetGroup = null;
        /// <summary>
        /// volatile so the ping thread, which reads it in a loop, sees the write OnDispose makes
        /// from another thread.
        /// </summary>
        private volatile bool _killNetworkPingThread = false;
        /// <summary>
        /// Set by the timeout handler so that a late OnAssetsLoaded returns without building the
        /// game.
        /// </summary>
        private bool _loadTimedOut = false;
        
        protected override void OnDispose()
        {
            // Kill the network ping thread
            _killNetworkPingThread = true;

            // Each networking object is stopped only if it was created. The host exists only on
            // the hosting device, and the client and AI exist only after the assets have loaded.
            if (this._gameHost != null)
            {
                this._gameHost.StopHosting();
                this._gameHost = null;
            }

            if (this._gameClient != null)
            {
                // The client's events are unsubscribed before it stops, so no take-over or kick
                // request reaches this disposing mode.
                this._gameClient.TakeOverHosting -= this.OnClientTakeOverHosting;
                this._gameClient.PlayerKicked -= this.OnPlayerKicked;

                this._gameClient.StopHosting();
                this._gameClient = null;
            }

            if (this._gameAi != null)
            {
                this._gameAi.StopHosting();
                this._gameAi = null;
            }

            if (this._boardManager != null)
            {
                this._boardManager.Dispose();
                this._boardManager = null;
            }

            // Remove pinch input processor
            this._gameController.InputManager.RemoveProcessor<PinchInputProcessor>();

            if (this._cardManager != null)
            {
                this._cardManager.Dispose();
                this._cardManager = null;
            }

            // These layers are emptied on exit. UILoading and CastLoading are not in the list, so
            // views on them stay.
            string[] layers = new string[]
            {
                "UIScreens", "UIHUD", "UIModals", "UIViews", "UIDebug",
                "CastHUD", "CastScreens", "CastModals",
            };

            for (int i = 0; i < layers.Length; i++)
            {
                Layer layer = this._gameController.ViewManager.GetLayer(layers[i]);
                if (layer != null)
                {
                    layer.RemoveAllViews();
                }
            }

            // Dereferenced without a null check, so disposal assumes LoadAssets has run.
            this._gameAssetGroup.Dispose();
            this._gameAssetGroup = null;

            Managers.Game.inst.ClearGameData();

            if (this._network.IsConnected)
            {
                this._network.Disconnect();
            }
        }

        public override void LoadAssets(params object[] args)
        {
             // Reset here so that a thread started in a later session keeps running after an
             // earlier disposal set the flag.
             _killNetworkPingThread = false;
            // Flushes outgoing commands about every 200 ms until disposal sets the flag. _network
            // is assigned only after Start, so while it is still null the loop repeats without the
            // sleep.
            new Thread(() =>
            {
                while (!_killNetworkPingThread)
                {
                    if (_network != null)
                    {
                        _network.SendOutgoingCommands();
                        Thread.Sleep(200);
                    }
                }
            }).Start();
            this._network = SingletonMonoBehaviour<GameController>.Instance.NetworkManager;

            this._gameController = SingletonMonoBehaviour<GameController>.Instance;
            // Subscribed before loading starts so a timeout during asset loading is caught. The
            // handler removes itself.
            this._gameController.LoadIntoGameTimedOut += this.OnLoadIntoGameTimedOut;

            Managers.Game.inst.StateData.InGame = true;
            
            if (this._network.IsConnected && this._network.IsHost)
            {
                // Only the connected host writes the state, now with InGame set, into the room
                // properties.
                this._network.RoomProperties = Managers.Game.inst.StateData.Serialize();
            }

            this._gameAssetGroup = this._gameController.AssetManager.GetAssetGroup(GameDefines.AssetGroups.GAME_GROUP);

            string[] assets = new string[]
            {
                GameDefines.Assets.MODAL_PLAYER_DISCONNECTED, GameDefines.Assets.MODAL_CONNECTION_LOST, GameDefines.Assets.MODAL_JOIN_FAILED,
                GameDefines.Assets.DEFAULT_CARD_DATA,
                GameDefines.Assets.VIEW_DEVICE_BACKGROUND, GameDefines.Assets.VIEW_GAMEPLAY_HUD, GameDefines.Assets.VIEW_GAMEPLAY_MESSAGE_TRAY, GameDefines.Assets.VIEW_TIMER, GameDefines.Assets.VIEW_GAMEPLAY,
                GameDefines.Assets.VIEW_BOARDMAP, GameDefines.Assets.VIEW_PASSPORT_VIEW, GameDefines.Assets.VIEW_INTRODUCTION, GameDefines.Assets.VIEW_ROLL_DICE, GameDefines.Assets.VIEW_ROLL_CHOICE, GameDefines.Assets.VIEW_BUY_LOCATION, GameDefines.Assets.VIEW_PAY_VISITOR_FEE, GameDefines.Assets.VIEW_AUCTION_BID, GameDefines.Assets.VIEW_AIRPORT_CHOICE, GameDefines.Assets.VIEW_FLY_CONFIRM, GameDefines.Assets.VIEW_CARDS, GameDefines.Assets.VIEW_FULL_SET,
                GameDefines.Assets.VIEW_GAME_END, GameDefines.Assets.WIN_BACKGROUND, GameDefines.Assets.VIEW_SHOWCARD, GameDefines.Assets.VIEW_MONEY, GameDefines.Assets.VIEW_AI_DEBUG,
                GameDefines.Assets.CAST_VIEW_GAMEPLAY_HUD, GameDefines.Assets.CAST_VIEW_GAME_END, GameDefines.Assets.CAST_VIEW_FULL_SET,
                GameDefines.Assets.DICE_ROLL,
                GameDefines.Assets.GAME_BOARD_DATA, GameDefines.Assets.GAME_BOARD, GameDefines.Assets.TOKEN_HEAD, GameDefines.Assets.TOKEN_SPHINX, GameDefines.Assets.TOKEN_STATUE, GameDefines.Assets.TOKEN_TOWER,
            };
            
            // The managers exist before hosting because GameHost takes them. They are initialized
            // later, in OnAssetsLoaded.
            this._boardManager = new BoardManager();
            this._cardManager = new CardManager();
            // Only the hosting device creates a GameHost here. Other devices may create one later
            // through OnClientTakeOverHosting.
            if(this._network.IsHost)
            {
                this._gameHost = new GameHost(this._network, this._boardManager, this._cardManager);
                this._gameHost.StartHosting();
            }

            this._gameController.AssetManager.LoadResourceAssets(assets, this._gameAssetGroup, this.OnAssetsLoaded);
        }

        private void OnLoadIntoGameTimedOut()
        {
            // Set first so that assets arriving after this point are ignored by OnAssetsLoaded.
            this._loadTimedOut = true;
            this._gameController.LoadIntoGameTimedOut -= this.OnLoadIntoGameTimedOut;

            JoinFailedModal modal = this._gameController.GetAsset<JoinFailedModal>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.MODAL_JOIN_FAILED);
            modal = this._gameController.ViewManager.AddView<JoinFailedModal>(modal, "UILoading");

            modal.Title = LocalizationService.GetText(LocaleStringNames.CONNECTION_LOST);
            modal.Description = LocalizationService.GetText(LocaleStringNames.CONNECTION_LOST_DESCRIPTION);

            modal.Closed += this.OnNetworkErrorClosed;
        }

        private void OnNetworkErrorClosed(Layer layer, Combustion.UI.View view)
        {
            // Closing removes the modal, then leaves the game, which disposes this mode through
            // the mode change.
            view.Closed -= this.OnNetworkErrorClosed;

            this._gameController.ViewManager.RemoveView(layer.Name, view.Name);
            this._gameController.ModeManager.ChangeMode<MenuMode>();
        }

        private void OnAssetsLoaded(Combustion.Asset[] assets)
        {
            // Returns early after a timeout, or when OnDispose has already cleared the board
            // manager.
            if (this._loadTimedOut || this._boardManager == null)
            {
                return;
            }

            SingletonMonoBehaviour<GameController>.Instance.AudioManager.Play(GameDefines.Audio.Music.Swoosh, GameDefines.Audio.Channels.MusicChannel);

            // Registered paused here and removed again in OnDispose.
            PinchInputProcessor processor = this._gameController.InputManager.RegisterProcessor<PinchInputProcessor>();
            processor.IsPaused = true;
            processor.AllowActivationOnStandalone = true;

            // The list order maps a player's tokenIndex to an asset: 0 tower, 1 head, 2 sphinx, 3
            // statue. Any tokenIndex outside 0..3, including the default -1, throws
            // ArgumentOutOfRangeException.
            List<string> tokenNames = new List<string>();
            tokenNames.Add(GameDefines.Assets.TOKEN_TOWER);
            tokenNames.Add(GameDefines.Assets.TOKEN_HEAD);
            tokenNames.Add(GameDefines.Assets.TOKEN_SPHINX);
            tokenNames.Add(GameDefines.Assets.TOKEN_STATUE);
            
            // When someone is casting, the cast camera is used. Tokens face this camera, and the
            // board manager receives its CameraAnimation.
            string cameraTag = Managers.Game.inst.StateData.IsSomeoneCasting ? GameDefines.Game.CastCameraTag : GameDefines.Game.NonCastCameraTag;
            Camera camera = GameUtils.FindCameraWithTag(cameraTag);

            List<Player> players = Managers.Game.inst.playerManager.Players;
            PlayerToken[] tokens = new PlayerToken[players.Count];
            // One token is built per player in player-list order, so tokens[i] belongs to
            // players[i] when the board is initialized.
            for (int i = 0; i < players.Count; i++)
            {
                tokens[i] = this._gameController.GetAsset<PlayerToken>(GameDefines.AssetGroups.GAME_GROUP, tokenNames[players[i].tokenIndex]);
                tokens[i].LookAtObject = camera.gameObject;
            }

            BoardSpaceData boardSpaceData = this._gameController.GetAsset<BoardSpaceData>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.GAME_BOARD_DATA);
            BoardBehaviour boardBehaviour = this._gameController.GetAsset<BoardBehaviour>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.GAME_BOARD);
            this._boardManager.Initialize(boardSpaceData, boardBehaviour, players, tokens, camera.GetComponent<CameraAnimation>());

            CardData cardData = this._gameController.GetAsset<CardData>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.DEFAULT_CARD_DATA);
            this._cardManager.Initialize(cardData);

            // The mode is marked ready before the client and AI start. Both are built on the
            // already initialized board and card managers.
            this.MarkAsReady();

            this._gameClient = new GameClient(this._network, this._boardManager, this._cardManager);
            this._gameClient.StartClient( Managers.Game.inst.player );

            this._gameClient.TakeOverHosting += this.OnClientTakeOverHosting;
            this._gameClient.PlayerKicked += this.OnPlayerKicked;

            AiDebugView aiDebugView = this._gameController.GetAsset<AiDebugView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_AI_DEBUG);
            this._gameController.ViewManager.AddView(aiDebugView, LayerNames.UI_DEBUG);

            this._gameAi = new AiClient(this._network, this._boardManager, this._cardManager);
            this._gameAi.StartClient();
        }

        /// <summary>
        /// Builds a GameHost on this device's existing board and card managers when the client
        /// reports that hosting must move here, and tags the Error_HostMigrated event.
        /// </summary>
        private void OnClientTakeOverHosting()
        {
            LocalyticsManager.TagEvent("Error_HostMigrated");

            this._gameHost = new GameHost(this._network, this._boardManager, this._cardManager);
            this._gameHost.StartHosting();
        }

        /// <summary>
        /// The player is looked up by id, but only a device that is currently host hands it to
        /// GameHost.
        /// </summary>
        private void OnPlayerKicked(Guid playerId)
        {
            Player player = Managers.Game.inst.playerManager[playerId];
            if (this._network.IsHost)
            {
                this._gameHost.HandlePlayerKicked(player);
            }
        }
    }
}
