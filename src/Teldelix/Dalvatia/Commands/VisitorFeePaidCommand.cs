/*
 * Handles the visitor-fee result for one landing, once per Execute call. It reads the fee type,
 * the transfer data and the owner and visitor players from the GameData payload. It then shows a
 * HUD message chosen by whether the local player is the owner, the visitor or someone else. For a
 * Passport fee it updates the board and may detect that the owner now holds a whole property
 * group. Ending the turn goes through callbacks: after the money animation if one plays, otherwise
 * at once, and after the full-set view if a full set was found.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using System;
using System.Collections.Generic;
namespace Teldelix.Dalvatia.Commands
{
	/// <summary>
	/// Instance fields carry state from Execute into the callbacks, so one instance serves one
	/// Execute call and its callbacks.
	/// </summary>
	internal sealed class VisitorFeePaidCommand :	ICommand
	{
        #region members
        /// <summary>
        /// Holds the gameClient passed down.
        /// </summary>
        private GameClient _gameClient;

        /// <summary>
        /// Holds the game data passed from the Gameclient
        /// </summary>
        private GameData _gameData;

        /// <summary>
        /// Tracks if the play acquired a full set of properties.
        /// </summary>
        private bool _isFullSet;

        /// <summary>
        /// Holds the property of the full set
        /// </summary>
        private BoardSpace _location;
        
        /// <summary>
        /// The property owner, read from the payload only when both OWNER and VISITOR are present.
        /// </summary>
        private Player _owner;
        /// <summary>
        /// The visitor who owes the fee, set under the same condition as the owner.
        /// </summary>
        private Player _visitor;
        #endregion

        /// <summary>
        /// Initializes an instance of the <see cref="VisitorFeePaidCommand">VisitorFeePaidCommand
        /// </see> class.
        /// </summary>
        public VisitorFeePaidCommand()
        {
        }

        #region methods
        /// <summary>
        /// Executes this command using the passed in gameClient and gameData objects.
        /// </summary>
        public void Execute(GameClient gameClient, GameData gameData)
		{
            _gameClient = gameClient;
            _gameData = gameData;
            // The fee type selects which switch branch runs below.
            VisitorFeeType feeType = _gameData.GetData<VisitorFeeType>("FEE_TYPE");

            // Read before the switch because both the Passport board update and the ShowMoney call
            // after the switch use it.
            ETransferData eTransferData = gameData.GetAsETransferData("ETransferData");

            // Both players are read only when both keys exist. Each case below checks the same
            // keys again before using either player.
            if (_gameData.ContainsData("OWNER") && _gameData.ContainsData("VISITOR"))
            {
                _visitor = _gameData.GetAsPlayer("VISITOR");
                _owner = _gameData.GetAsPlayer("OWNER");
            }

            switch (feeType)
            {
                case VisitorFeeType.Nothing:
                    //display messages that visitor doesn't have enough money for fee
                    if (_gameData.ContainsData("OWNER") && _gameData.ContainsData("VISITOR"))
                    {
                        // Compares the local player's id against the owner, then the visitor. Any
                        // other client falls through to the party message.
                        if (Teldelix.Dalvatia.Managers.Game.inst.player.id == _owner.id)
                        {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_CANTPAY_OWNER, new Token("player", _visitor.name));

                            // The owner sees the visitor's failure to pay in the default colour,
                            // while the visitor and other players get the negative colour.
                            _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                        }
                        else if (Teldelix.Dalvatia.Managers.Game.inst.player.id == _visitor.id)
                        {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_CANTPAY_SELF);

                            _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);
                        }
                        else
                        {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_CANTPAY_PARTY, new Token("player", _visitor.name));

                            _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);
                        }
                    }

                    break;
                
                // Indented one level deeper than the other cases, but its scope is the same as
                // theirs.
                case VisitorFeeType.Money:
                        // display related messages.
                        if (_gameData.ContainsData("OWNER") && _gameData.ContainsData("VISITOR"))
                        {
                            // update both players to reflect money taken and given
                            Teldelix.Dalvatia.Managers.Game.inst.playerManager.UpdatePlayer(_visitor);
                            // Refreshes both players in the player manager from the payload copies
                            // so the money taken from the visitor and given to the owner shows up.
                            // This happens even when no FEE value is sent.
                            Teldelix.Dalvatia.Managers.Game.inst.playerManager.UpdatePlayer(_owner);

                            // message to user reports fee paid by the visitor
                            if (_gameData.ContainsData("FEE"))
                            {
                                // The fee is turned into text for the "money" token. For example,
                                // a fee of 150 fills the token with "150".
                                int fee = _gameData.GetData<int>("FEE");
                                string feeString = fee.ToString();

                                // The owner check comes first, so an owner who is also
                                // gameData.Player still gets the owner message.
                                if (Teldelix.Dalvatia.Managers.Game.inst.player.id == _owner.id)
                                {
                                    string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_PAIDFEE_OWNER, new Token("player", _visitor.name), new Token("money", feeString));

                                    _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                                }
                                else if (!_gameClient.network.IsThisMe(_gameData.Player.id))
                                {
                                    string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_PAIDFEE_PARTY, new Token("player", _visitor.name), new Token("money", feeString), new Token("owner", _owner.name));

                                    _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                                }
                                else
                                {
                                    string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_PAIDFEE_SELF, new Token("owner", _owner.name));

                                    _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);
                                }
                            }
                        }
                    break;
                // In this case stamp ownership changes instead of money.
                case VisitorFeeType.Passport:

                    // the player is going to have to recalculate all passport positions and stamp offsets.
                    _gameClient.boardManager.UpdateBoardWithETransferData(eTransferData);

                    // The board update above runs even when the OWNER and VISITOR keys are
                    // missing. Only the messages and the full-set scan depend on those keys.
                    if (_gameData.ContainsData("OWNER") && _gameData.ContainsData("VISITOR"))
                    {
                        

                        // message to player to inform about stamp ownership change.
                        if (Teldelix.Dalvatia.Managers.Game.inst.player.id == _owner.id)
                        {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_NOMONEY_OWNER, new Token("player", _visitor.name));

                            _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
                        }
                        else if (!_gameClient.network.IsThisMe(_gameData.Player.id))
                        {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_NOMONEY_PARTY, new Token("player", _visitor.name), new Token("owner", _owner.name));

                            _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
                        }
                        else
                        {
                            string msg = LocalizationService.GetText(LocaleStringNames.MESSAGE_VISITORFEE_NOMONEY_SELF, new Token("owner", _owner.name));

                            _gameClient.gameplayView.SetHudMessageText(msg, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR);

                        }


                        // if fullset get fullset board spaces
                        if (gameData.ContainsData("FullSetPlayers"))
                        {
                            // FullSetPlayers arrives as an array of GUID strings. A null array
                            // leaves the list empty, so the owner check below fails. A string that
                            // is not a valid GUID makes the Guid constructor throw.
                            string[] playerStrings = _gameData.GetData<string[]>("FullSetPlayers");
                            List<Guid> fullSetPlayers = new List<Guid>();

                            if (playerStrings != null)
                            {
                                foreach(string s in playerStrings)
                                {
                                    fullSetPlayers.Add(new Guid(s));
                                }
                            }

                            // The full-set scan runs only when the owner is listed as a full-set
                            // holder.
                            if (fullSetPlayers.Contains(_owner.id))
                            {
                                for (int i = 0; i < eTransferData.Count; i++)
                                {
                                    // Only PassportStamp entries are checked, and their value is a
                                    // passport id.
                                    ETransferData.Entry entry = eTransferData[i];

                                    if (entry.transferType == ETransferData.TransferType.PassportStamp)
                                    {
                                        int propertyId = entry.value;

                                        // First-class stamps are skipped, so only ordinary
                                        // property stamps can give a full set.
                                        if (propertyId != PropertyPassport.FIRST_CLASS_ID)
                                        {
                                            int propertyIndex = gameClient.boardManager.GetPropertyIndexByPassportId(propertyId);

                                            // A negative index means the passport id has no board
                                            // space, and that entry is ignored.
                                            if (propertyIndex >= 0)
                                            {
                                                BoardSpace boardSpace = gameClient.boardManager.GetSpaceAtIndex(propertyIndex);

                                                // Should just have to check one.
                                                if (gameClient.boardManager.DoesPlayerOwnPropertyGroup(boardSpace.Group, Teldelix.Dalvatia.Managers.Game.inst.playerManager[_owner.id]))
                                                {
                                                    // Any later matching entry overwrites _location, so
                                                    // the last match in eTransferData decides which
                                                    // group the full-set view shows.
                                                    _location = boardSpace;
                                                    _isFullSet = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                break;
            }

            // show money 
            if (_gameClient.gameplayView.ShowMoney(eTransferData))
            {
                _gameClient.gameplayView.MoneyView.OnMoneyDone += OnMoneyAnimationComplete;
            }
            else
            {
                // With no animation, the command view closes at once.
                _gameClient.gameplayView.CloseCommandView();

                // The turn's end is the command for the host to start all clients.
                if (!_isFullSet && _gameClient.network.IsThisMe(_gameData.Player.id))
                {
                    // Only the client whose id matches gameData.Player raises the turn end, and
                    // only when no full set is pending. With a full set, OnFullSetComplete raises
                    // it from the owner's client instead.
                    _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END);
                }
            }

            // This runs whether or not the money animation started, so the full-set view and the
            // money animation can start together.
            if(_isFullSet)
            {
                BoardSpace[] boardSpaces = _gameClient.boardManager.GetBoardSpacesInGroup(_location.Group);

                _gameClient.gameplayView.StartFullSetView(_gameClient, boardSpaces);
                // The subscription is made after StartFullSetView, which assumes that call has
                // created FullSetView.
                _gameClient.gameplayView.FullSetView.Complete += OnFullSetComplete;
            }
        }

        /// <summary>
        /// Closes the command view once the money animation is done and notifies the host.
        /// </summary>
        private void OnMoneyAnimationComplete()
        {
            // Unsubscribing first keeps a later OnMoneyDone on the same view from running this
            // handler again.
            _gameClient.gameplayView.MoneyView.OnMoneyDone -= OnMoneyAnimationComplete;

            _gameClient.gameplayView.CloseCommandView();

            // The turn's end is the command for the host to start all clients.
            if (!_isFullSet && _gameClient.network.IsThisMe(_gameData.Player.id))
            {
                // When a full set is pending, OnFullSetComplete ends the turn for the owner instead.
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END);
            }
        }

        /// <summary>
        /// Set up the full set view.
        /// </summary>
        private void SetUpFirstSet()
        {
            // Builds the same group list and full-set view subscription as the end of Execute.
            BoardSpace[] propertyList = _gameClient.boardManager.GetBoardSpacesInGroup(_location.Group);

            _gameClient.gameplayView.StartFullSetView(_gameClient, propertyList);
            _gameClient.gameplayView.FullSetView.Complete += OnFullSetComplete;
        }

        /// <summary>
        /// Handle the full set completion callback
        /// </summary>
        private void OnFullSetComplete()
        {
            // This handler is detached after its first run.
            _gameClient.gameplayView.FullSetView.Complete -= OnFullSetComplete;

            // The turn's end is the command for the host to start all clients.
            if (_gameClient.network.IsThisMe(_owner.id))
            {
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END);
            }
        }

        #endregion 
    }
}
