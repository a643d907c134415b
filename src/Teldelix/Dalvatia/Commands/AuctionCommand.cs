/*
 * Runs one auction on the client. Execute reads the auction payload, finds the board space by
 * passport id, opens the bid view, hooks its Bid and Pass events, then calls UpdateAuction to draw
 * the first state. Each later round goes through UpdateAuction, which merges the new payload into
 * the shared _auctionData field and picks the view state and HUD text for the local player. OnBid
 * and OnPass serialize that same field and send an AUCTION_UPDATE to the host, so the field must
 * hold the latest round when the player acts. CompleteAuction unhooks and removes the view, then
 * either hands off to LocationBoughtCommand for the winner or ends the turn when nobody bid.
 */
using System;
using System.Collections.Generic;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.Managers;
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
    internal sealed class AuctionCommand : ICommand
    {
        /// <summary>
        /// Starts as an empty object so that UpdateAuction has something to merge each payload
        /// into. OnBid and OnPass read it, so it holds whatever the last update and local bid left
        /// in it.
        /// </summary>
        private AuctionData _auctionData = new AuctionData();
        private GameClient _gameClient;
        /// <summary>
        /// Set in Execute and cleared in CompleteAuction. UpdateAuction and the handlers use it, so
        /// updates only apply between those two calls.
        /// </summary>
        private AuctionBidView _view;

        public AuctionCommand()
        {
        }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            GameController gameController = SingletonMonoBehaviour<GameController>.Instance;
            // This copy of the payload is used only to find the board space. The field is filled
            // from the same key by UpdateAuction at the end of this method.
            IDictionary<string, object> iDictAuctionData = gameData.GetData<IDictionary<string, object>>("AUCTION_DATA");
            AuctionData auctionData = new AuctionData(iDictAuctionData);
            AuctionBidView bidView = gameController.GetAsset<AuctionBidView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_AUCTION_BID);

            // The auction is keyed by passport id, so the id is mapped to a board index and then
            // to the space that the bid view and HUD text show.
            int locationIndex = gameClient.boardManager.GetPropertyIndexByPassportId(auctionData.passportId);
            BoardSpace location = gameClient.boardManager.GetSpaceAtIndex(locationIndex);
            _gameClient.gameplayView.ShowGameplayMessageTray(
                false,
                GameplayMessageTray.GameplayMessageTray_Layout.SIMPLE_TEXT,
                LocalizationService.GetText(LocaleStringNames.AUCTION_UP_FOR_AUCTION),
                null,
                -1,
                GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UP_FOR_AUCTION,
                null,
                GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.UNDEFINED);

            // The view goes on the UIScreens layer. CompleteAuction removes it from that layer by
            // the name AuctionBidView.
            _view = gameController.ViewManager.AddView(bidView, "UIScreens", true, string.Empty) as AuctionBidView;
            _view.Bid += OnBid;
            _view.Pass += OnPass;
            // The view is given the local player's money, not the money of whoever is currently
            // bidding.
            _view.Initialize(_gameClient, location, Game.inst.player.money);

            Dictionary<string,string> dict = new Dictionary<string, string>();
            dict.Add("Stamp_ID", auctionData.passportId.ToString());
            LocalyticsManager.TagEvent("Auction_Start", dict);
            
            if (location.Type == SpaceType.FIRST_CLASS)
            {
                string hudMessageText = LocalizationService.GetText(
                    LocaleStringNames.MESSAGE_PASSPORT_AUCTION,
                    new Token("city", LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(locationIndex).LocaleKey)));
                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);   
            }
            else
            {
                string hudMessageText = LocalizationService.GetText(
                    LocaleStringNames.MESSAGE_PASSPORT_AUCTION,
                    new Token("city", LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(locationIndex).LocaleKey)));
                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }

            // Draws the opening state at once, so a local player who must bid first gets the
            // bidding controls without waiting for another update.
            UpdateAuction(gameData);
        }

        /// <summary>
        /// Applies one auction round: it merges the payload, reports another player's pass, then
        /// sets the view from the local player's place in the auction. On the local player's turn
        /// the view shows BIDDING, or shows CANT_OUT_BID and passes automatically when money is not
        /// above the top bid. A player still listed but not on turn sees WAITING. A player out of
        /// the auction sees CANT_OUT_BID or PASSED by the same money test. When a top bidder is
        /// known, the message tray shows their token and the price.
        /// </summary>
        public void UpdateAuction(GameData gameData)
        {
            _auctionData.Update(gameData.GetAsAuctionData("AUCTION_DATA"));
            
            // Stays false when there is no choice or the choice is a pass. Any other choice sets
            // it, and it is then passed as the silent flag for the turn message below.
            bool isSilent = false;
            if (gameData.ContainsData("PLAYER_CHOICE"))
            {
                GameEventData.Auction.eAuctionChoice action = gameData.GetData<GameEventData.Auction.eAuctionChoice>("PLAYER_CHOICE");

                if (action == GameEventData.Auction.eAuctionChoice.PASS)
                {
                    // No pass notice is shown when previousPlayerBidding is the local player,
                    // because OnPass has already set that player's own pass text.
                    if (Game.inst.player.id != _auctionData.previousPlayerBidding)
                    {
                        string hudMessageText = LocalizationService.GetText(
                            LocaleStringNames.AUCTION_PASSED_PARTY,
                            new Token("player", Game.inst.playerManager[_auctionData.previousPlayerBidding].name));
                        _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, true);   
                    }
                }
                else
                {
                    isSilent = true;
                }
            }
            
            int highestBid = _auctionData.highestBid;
            // -1 means no top bidder. It is kept when the id is empty or the player manager
            // returns null.
            int tokenIndex = -1;
            
            if (_auctionData.highestBidder != Guid.Empty)
            {
                Player player = Game.inst.playerManager[_auctionData.highestBidder];
                if (player != null)
                {
                    tokenIndex = player.tokenIndex;
                }
            }

            if (_auctionData != null)
            {
                if (_auctionData.currentPlayerBidding == Game.inst.player.id)
                {
                    string hudMessageText = LocalizationService.GetText(LocaleStringNames.AUCTION_YOUR_BID);
                    _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, isSilent);
                
                    // Money must be strictly above the top bid. With 100 money and a top bid of
                    // 100, the player cannot outbid and is passed at once through OnPass, which
                    // sends the pass to the host.
                    if (Game.inst.player.money <= _auctionData.highestBid)
                    {
                        _view.UpdateAuctionBidView(AuctionBidView.AuctionViewState.CANT_OUT_BID, highestBid, tokenIndex, 0);
                        OnPass();
                    }
                    else
                    {
                        // The last argument is the suggested next bid, 20 above the top: a top bid
                        // of 100 suggests 120.
                        _view.UpdateAuctionBidView(AuctionBidView.AuctionViewState.BIDDING, highestBid, tokenIndex, highestBid + 20);
                    }
                }
                else if (_auctionData.playersStillInAuction.Contains(Game.inst.player.id))
                {
                    string playerName = Game.inst.playerManager[_auctionData.currentPlayerBidding].name;
                    string hudMessageText = LocalizationService.GetText(LocaleStringNames.AUCTION_PLAYER_BIDDING, new Token("player", playerName));
                    _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, isSilent);
                
                    _view.UpdateAuctionBidView(AuctionBidView.AuctionViewState.WAITING, highestBid, tokenIndex, 0);
                }
                else if (Game.inst.player.money <= _auctionData.highestBid)
                {
                    _view.UpdateAuctionBidView(AuctionBidView.AuctionViewState.CANT_OUT_BID, highestBid, tokenIndex, 0);
                }
                else
                {
                    _view.UpdateAuctionBidView(AuctionBidView.AuctionViewState.PASSED, highestBid, tokenIndex, 0);
                }

                // Repeats the top-bidder lookup so that the tray is shown only when the player
                // manager knows the bidder.
                if (_auctionData.highestBidder != Guid.Empty)
                {
                    Player player = Game.inst.playerManager[_auctionData.highestBidder];
                    if (player != null)
                    {
                        string hudMessageText = LocalizationService.GetText(
                            LocaleStringNames.MISC_PRICETAG,
                            new Token("price", _auctionData.highestBid.ToString()));
                        
                        _gameClient.gameplayView.ShowGameplayMessageTray(
                            false,
                            GameplayMessageTray.GameplayMessageTray_Layout.PLAYER_AND_MONEY,
                            hudMessageText,
                            null,
                            player.tokenIndex,
                            GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.UP_FOR_AUCTION,
                            LocalizationService.GetText(LocaleStringNames.AUCTION_TOPBID),
                            GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.TOP_BID_STARS);
                    }
                }
            }
        }

        /// <summary>
        /// Ends the auction. The bid view is detached and removed before the final payload is
        /// applied, so no late Bid or Pass can send another update. With a top bidder, the method
        /// shows the winner, updates that player and runs LocationBoughtCommand on the same game
        /// data. With none, it ends the turn when the turn player is local and closes the command
        /// view.
        /// </summary>
        public void CompleteAuction(GameData gameData)
        {
            _view.Bid -= OnBid;
            _view.Pass -= OnPass;
            _view = null;
            
            ViewManager viewManager = SingletonMonoBehaviour<GameController>.Instance.ViewManager;
            // Removes the view by layer and name, matching the UIScreens layer used in Execute.
            viewManager.RemoveView("UIScreens", "AuctionBidView", true);
            
            _auctionData.Update(gameData.GetAsAuctionData("AUCTION_DATA"));
                        
            Dictionary<string,string> dict = new Dictionary<string, string>();
            dict.Add("Stamp_ID", _auctionData.passportId.ToString());
            dict.Add("Amount", _auctionData.highestBid.ToString());
            LocalyticsManager.TagEvent("Auction_Complete", dict);

            if (_auctionData.highestBidder != Guid.Empty)
            {
                // The winner shown and updated comes from the WINNING_PLAYER entry, while the
                // self-or-other HUD check below compares against highestBidder.
                Player winningPlayer = gameData.GetAsPlayer("WINNING_PLAYER");
                
                // The price text is built directly with the ¢ sign, not through the MISC_PRICETAG
                // text used during bidding.
                string hudMessageText = "¢" + _auctionData.highestBid;
                _gameClient.gameplayView.ShowGameplayMessageTray(
                    false,
                    GameplayMessageTray.GameplayMessageTray_Layout.PLAYER_AND_MONEY,
                    hudMessageText,
                    null,
                    winningPlayer.tokenIndex,
                    GameplayMessageTray.GameplayMessageTray_MoneyBagsImageIndex.CELEBRATE,
                    LocalizationService.GetText(LocaleStringNames.AUCTION_WINNER),
                    GameplayMessageTray.GameplayMessageTray_BadgeStarsIndex.WINNER_STARS);

                if (Game.inst.player.id == _auctionData.highestBidder)
                {
                    hudMessageText = LocalizationService.GetText(LocaleStringNames.AUCTION_WIN_SELF);
                    _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.POSITIVE_COLOUR, true);
                }
                else
                {
                    hudMessageText = LocalizationService.GetText(
                        LocaleStringNames.AUCTION_WIN_PARTY,
                        new Token("player", winningPlayer.name));
                    _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, true);  
                }

                // Update the winning player
                if (winningPlayer != null)
                {
                    Game.inst.playerManager.UpdatePlayer(winningPlayer, true);   
                }

                // The winner is handed over through overridePlayer, and the same game data is
                // passed on so the follow-up command sees this auction's payload.
                LocationBoughtCommand command = new LocationBoughtCommand { overridePlayer = winningPlayer };
                command.Execute(_gameClient, gameData);
            }
            else
            {   
                // Only the client whose player owns the turn tells the host to end it, so the host
                // gets one PLAYER_TURN_END instead of one from every client.
                if (_gameClient.network.IsThisMe(gameData.Player.id))
                {
                    _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END);
                }

                _gameClient.gameplayView.CloseCommandView(true);
            }
        }

        /// <summary>
        /// Sends a pass for the local player with the current auction state unchanged.
        /// UpdateAuction also calls it when the player cannot outbid, and in that case the HUD
        /// shows the no-money text instead of the voluntary-pass text.
        /// </summary>
        private void OnPass()
        {
            var properties = new Dictionary<string, object>();
            properties.Add("AUCTION_DATA", _auctionData.Serialize());
            properties.Add("PLAYER_CHOICE", GameEventData.Auction.eAuctionChoice.PASS);
            
            if (Game.inst.player.money <= _auctionData.highestBid)
            {
                string hudMessageText = LocalizationService.GetText(LocaleStringNames.AUCTION_NOMONEY);
                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }
            else
            {
                string hudMessageText = LocalizationService.GetText(LocaleStringNames.AUCTION_PASSED_SELF);
                _gameClient.gameplayView.SetHudMessageText(hudMessageText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);   
            }

            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.AUCTION_UPDATE, properties);
        }
        
        /// <summary>
        /// Sends a bid to the host, changing the local top bid and bidder only when the bid is
        /// higher. With a top bid of 120, a bid of 140 stores 140 and the local id. A bid of 120
        /// leaves the state alone, but PLAYER_BID still carries 120.
        /// </summary>
        private void OnBid(int bid)
        {
            var properties = new Dictionary<string, object>();
            if (bid > _auctionData.highestBid)
            {
                _auctionData.highestBid = bid;
                _auctionData.highestBidder = Game.inst.player.id;
            }
            
            properties.Add("AUCTION_DATA", _auctionData.Serialize());
            properties.Add("PLAYER_CHOICE", GameEventData.Auction.eAuctionChoice.BID);
            properties.Add("PLAYER_BID", bid);
            
            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.AUCTION_UPDATE, properties);
        }
    }
}
