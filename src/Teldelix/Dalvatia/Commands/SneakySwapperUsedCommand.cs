/*
 * Applies a completed swap. It refreshes both players in the player manager from SWAP_PLAYER_1 and
 * SWAP_PLAYER_2, then tells the board it has changed. If the first player's id is listed in
 * FullSetPlayers, it scans the transfer entries for a passport stamp whose property group that
 * player now fully owns, then shows a full-set message and view for that group. The turn ends when
 * that view completes, or at once when the player is not listed. Only the client whose id matches
 * the turn player sends the turn-end event to the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Teldelix.Dalvatia.UI.Views;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.Gameplay;

using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Defines;

using Teldelix.Localization.Generated;

namespace Teldelix.Dalvatia.Commands
{
    public class SneakySwapperUsedCommand : ICommand
    {

        private GameClient _gameClient;
        private GameData _gameData;

        /// <summary>
        /// Set from SWAP_PLAYER_1 and read again by SetUpFirstSet for the message and name; it is
        /// null when that entry is missing.
        /// </summary>
        private Player swapPlayer1;
        /// <summary>
        /// Holds the property space matched during the transfer scan; SetUpFirstSet takes its
        /// group.
        /// </summary>
        private BoardSpace _location;

        public SneakySwapperUsedCommand (){ }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            Player swapPlayer2 = null;

            _gameClient = gameClient;
            _gameData = gameData;

            IDictionary<string, object> data1 = gameData.GetData<IDictionary<string, object>>("SWAP_PLAYER_1");
            IDictionary<string, object> data2 = gameData.GetData<IDictionary<string, object>>("SWAP_PLAYER_2");

            if (data1 != null)
            {
                swapPlayer1 = Game.inst.playerManager.UpdatePlayer(data1);
            }

            if (data2 != null)
            {
                swapPlayer2 = Game.inst.playerManager.UpdatePlayer(data2);
            }

            // The board is notified only after both players have been refreshed.
            gameClient.boardManager.DispatchBoardUpdated();


            // Take a look at the raw TransferData and compare with iten names 
            ETransferData transferData = gameData.GetAsETransferData("ETransferData");
            // Each id string is parsed with the Guid constructor, which throws FormatException for
            // a string that is not in a Guid format.
            string[] fullSetPlayersData = _gameData.GetData<string[]>("FullSetPlayers");

            List<Guid> fullSetPlayerIDs = new List<Guid>();
            foreach(string playerId in fullSetPlayersData)
            {
                fullSetPlayerIDs.Add(new Guid(playerId));
            }

            if (fullSetPlayerIDs.Contains(swapPlayer1.id))
            {
                for (int i = 0; i < transferData.Count; i++)
                {
                    ETransferData.Entry entry = transferData[i];
                    // For passport-stamp entries, the entry value is the stamp's style id, used
                    // for the property lookup below.
                    int styleId = entry.value;

                    if (entry.transferType == ETransferData.TransferType.PassportStamp)
                    {
                        // Stamps with FIRST_CLASS_ID are skipped before any property lookup.
                        if (styleId == PropertyPassport.FIRST_CLASS_ID)
                            continue;

                        int propertyIndex = gameClient.boardManager.GetPropertyIndexByPassportId(styleId);
                        BoardSpace propertySpace = gameClient.boardManager.GetSpaceAtIndex(propertyIndex);

                        // show once per set, so dont play twice if both properties are in full set. 
                        if (gameClient.boardManager.DoesPlayerOwnPropertyGroup(propertySpace.Group, swapPlayer1))
                        {
                            // A later matching entry overwrites an earlier one, so the last fully
                            // owned group in the transfer list is the one shown.
                            _location = propertySpace;
                        }
                    }
                }

                SetUpFirstSet();
            }
            else if (gameClient.network.IsThisMe(gameData.Player.id))
            {
                gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END);
            }
        }


        /// <summary>
        /// The swapped player sees a positive self message and everyone else sees a message naming
        /// them; then the full-set view is started for every space in the matched group.
        /// </summary>
        private void SetUpFirstSet()
        {
            if (Game.inst.player.id != swapPlayer1.id)
            {
                string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_FULL_SET_PARTY, new Token("player", swapPlayer1.name));
                _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
            }
            else
            {
                string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_FULL_SET_SELF);
                _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.POSITIVE_COLOUR, false);
            }

            BoardSpace[] spacesInGroup = _gameClient.boardManager.GetBoardSpacesInGroup(_location.Group);

            _gameClient.gameplayView.StartFullSetView(_gameClient, spacesInGroup);
            _gameClient.gameplayView.FullSetView.Complete += OnFullSetComplete;
        }

        /// <summary>
        /// Detaches itself first, then ends the turn from the turn player's client; the check is
        /// made against the turn player, not the swapped player.
        /// </summary>
        private void OnFullSetComplete()
        {
            _gameClient.gameplayView.FullSetView.Complete -= OnFullSetComplete;

            if (_gameClient.network.IsThisMe(_gameData.Player.id))
            {
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END);
            }
        }
    }
}
