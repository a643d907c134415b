using System;
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;

namespace Teldelix.Dalvatia.Commands
{
    /// <summary>
    /// This command is fired when the client receives the
    /// fired event. It will execute the passed cards electronic
    /// transfer on the client
    /// </summary>
    public sealed class ETransferCommand : ICommand
    {
        /// <summary>
        /// The player whose turn produced the transfer. Full-set checks and the next-turn request
        /// are tied to this player.
        /// </summary>
        private readonly Guid _playerId;
        
        private GameClient _gameClient;
        private GameData _gameData;

        private BoardSpace _location;
        private bool _isFullSet;

        public ETransferCommand(Guid playerId)
        {
            _playerId = playerId;
        }
        
        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            _gameData = gameData;

            Player player = gameData.GetAsPlayer("PLAYER");
            Game.inst.playerManager.UpdatePlayer(player, true);

            ETransferData etransferData = gameData.GetAsETransferData("ETransferData");

            // Update the board passport stamps
            _gameClient.boardManager.UpdateBoardWithETransferData(etransferData);
            
            // Check for full sets
            if(gameData.ContainsData("FullSetPlayers"))
            {
                string[] fullSetPlayerIdsRaw = _gameData.GetData<string[]>("FullSetPlayers");
                List<Guid> fullSetPlayerIds = new List<Guid>();

                if (fullSetPlayerIdsRaw != null)
                {
                    foreach (string id in fullSetPlayerIdsRaw)
                    {
                        fullSetPlayerIds.Add(new Guid(id));
                    }   
                }
                
                // Only a full set for this command's player triggers the celebration. Other ids in
                // the list are ignored.
                if (fullSetPlayerIds.Contains(_playerId))
                {
                    for (int i = 0; i < etransferData.Count; i++)
                    {
                        ETransferData.Entry entry = etransferData[i];

                        if (entry.transferType == ETransferData.TransferType.PassportStamp)
                        {    
                            int propertyPassportValue = entry.value;
                            if (propertyPassportValue == PropertyPassport.FIRST_CLASS_ID)
                            {
                                // First class stamps are skipped and never start a full set.
                                continue;
                            }

                            int boardSpaceIndex = gameClient.boardManager.GetPropertyIndexByPassportId(propertyPassportValue);
                            if (boardSpaceIndex < 0)
                            {
                                continue;
                            }

                            BoardSpace boardSpace = gameClient.boardManager.GetSpaceAtIndex(boardSpaceIndex);
                            if (gameClient.boardManager.DoesPlayerOwnPropertyGroup(boardSpace.Group, Game.inst.playerManager[_playerId]))
                            {
                                // The last stamp whose group the player fully owns decides which
                                // group is celebrated; with no such group there is no full set to
                                // show, and the turn goes on as usual.
                                _location = boardSpace;
                                _isFullSet = true;
                            }
                        }
                    }
                }
            }
                        
            // The Money view will call this when it's animations finish
            if (_gameClient.gameplayView.ShowMoney(etransferData))
            {
                _gameClient.gameplayView.MoneyView.OnMoneyDone += OnMoneyAnimationComplete;
            }
            else
            {
                // We didn't animate the money, finish
                OnMoneyAnimationComplete();
            }
        }
        
        private void OnMoneyAnimationComplete()
        {
            // Unsubscribing here also covers the path with no animation, where the handler was
            // never added.
            if (_gameClient.gameplayView.MoneyView != null)
            {
                _gameClient.gameplayView.MoneyView.OnMoneyDone -= OnMoneyAnimationComplete;
            }
            
            _gameClient.gameplayView.CloseCommandView(true);

            if (_isFullSet)
            {
                SetUpFirstSet();
            }
            else if (_gameClient.network.IsThisMe(_playerId))
            {
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)Defines.GameEvents.Host.PLAYER_TURN_END);
            }
        }
        
        private void SetUpFirstSet()
        {
            if (Game.inst.player.id != _playerId)
            {
                string hudMessageText = LocalizationService.GetText(
                    LocaleStringNames.MESSAGE_FULL_SET_PARTY,
                    new Token("player", Game.inst.playerManager[_playerId].name));
                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }
            else
            {
                string hudMessageText = LocalizationService.GetText(LocaleStringNames.MESSAGE_FULL_SET_SELF);
                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                LocalyticsManager.TagEvent("Stamp_FullSetCollected");
            }

            BoardSpace[] groupPassports = _gameClient.boardManager.GetBoardSpacesInGroup(_location.Group);

            _gameClient.gameplayView.StartFullSetView(_gameClient, groupPassports);

            // Subscribed after the view starts. This depends on Complete not firing inside
            // StartFullSetView.
            _gameClient.gameplayView.FullSetView.Complete += OnFullSetComplete;
        }

        private void OnFullSetComplete()
        {
            _gameClient.gameplayView.FullSetView.Complete -= OnFullSetComplete;

            if (_gameClient.network.IsThisMe(_playerId))
            {
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)Defines.GameEvents.Host.PLAYER_TURN_END);
            }
        }
    }
}
