/*
 * Runs an airport landing for a UI client. For the local landing player, a HUD message appears and
 * a choice view opens; every other player sees a message naming the player and the space. Pass
 * sends AIRPORT_CHOICE with TAKE_PLANE false. Fly opens the board map, picking a space opens a
 * confirm view, and Yes sends TAKE_PLANE true with LOCATION. Choosing No returns to the map, and
 * closing the map reopens the choice view. Handlers are detached from each view as it closes, and
 * analytics events are tagged for pass, take and back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Teldelix.Combustion;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.UI.Views;
using Teldelix.Combustion.Localization;
using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Localization.Generated;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands {
    public class AirportCommand : ICommand {

    	private GameClient _gameClient;
        private GameData _gameData;
        private Player _player;

        private AirportChoiceView _view;
        private FlyConfirmView _flyConfirmView;

        /// <summary>
        /// The board index picked on the map. OnConfirmYes sends it as LOCATION and also looks up
        /// its space object's name for analytics.
        /// </summary>
        private int _locationPicked;

        #region IGameCommand implementatinos

        public void Execute( GameClient gameClient , GameData gameData ) {
            _gameClient = gameClient;
            _player = gameData.Player;

            // The local player is the one whose id matches the player in the command data.
            if ( Game.inst.player.id == gameData.Player.id ) {
                // Local Player
                string message = LocalizationService.GetText( LocaleStringNames.MESSAGE_AIRPORT_START_SELF );
                _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.POSITIVE_COLOUR);

                OpenAirportChoiceView();
            } else {
                string message = LocalizationService.GetText( LocaleStringNames.MESSAGE_PASSPORT_LANDED , new Token("player", gameData.Player.name), new Token("location", LocalizationService.GetText(_gameClient.boardManager.GetSpaceAtIndex(gameData.Player.PositionId).LocaleKey)));
                _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }

            // The message tray is shown only to players who did not land; the landing player gets
            // the choice view instead.
            bool showing = Game.inst.player.id != gameData.Player.id;

            _gameClient.gameplayView.ShowGameplayMessageTray(
                    showing,
                    GameplayMessageTray.GameplayMessageTray_Layout.SIMPLE_TEXT,
                    LocalizationService.GetText ( LocaleStringNames.AIRPORT_TAKEAFLIGHT )
                );
        }

        #endregion

        private void OpenAirportChoiceView () {
            GameController gameController = SingletonMonoBehaviour<GameController>.Instance;
            AirportChoiceView viewPrefab = gameController.GetAsset<AirportChoiceView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_AIRPORT_CHOICE);
            _view = _gameClient.gameplayView.ShowCommandView(viewPrefab ,true ,true) as AirportChoiceView;
			
            // With money below AIRPORT_COST, Fly is never subscribed and CanFly is set to false;
            // money exactly equal to the cost may fly. Pass is subscribed in both cases.
            if (_player.money >= GameDefines.Costs.AIRPORT_COST) {
            	_view.Fly += OnFly;	
            } else {
                _view.CanFly = false;
            }
        	
            _view.Pass += OnPass;
        }

        /// <summary>
        /// The null check and the reset of _view let this run more than once without detaching or
        /// closing twice.
        /// </summary>
        private void CloseAirportView () {
            if ( _view != null ) {
                _view.Fly -= OnFly;
                _view.Pass -= OnPass;

                _gameClient.gameplayView.CloseCommandView(true);
                _view = null;
            }
        }

        private void OnPass () {
            CloseAirportView ();

            var values = new Dictionary<string,string>();
			// Records the local player's money under Amount for the Flight_Pass analytics event.
			values.Add("Amount",Game.inst.player.money.ToString());
            LocalyticsManager.TagEvent("Flight_Pass", values, 0L);
			
        	Dictionary<string, object> data;
        	data = new Dictionary<string, object>() { 
                { "TAKE_PLANE", false}
            };

        	// The pass reply carries no LOCATION key.
        	_gameClient.network.RaiseEvent( NetworkEventType.Host, (int)Teldelix.Dalvatia.Defines.GameEvents.Host.AIRPORT_CHOICE, data );
        }

        private void OnFly() {
            CloseAirportView ();

            // Open BoardMapView
            _gameClient.gameplayView.ShowMapPicker();
            // Both map handlers are subscribed after the picker opens. OnFlySpotPicked and
            // OnBoardMapClosed each remove both, so only one of them runs per map visit.
            _gameClient.gameplayView.BoardMap.MapSpacePressed += OnFlySpotPicked;
            _gameClient.gameplayView.BoardMap.Closed += OnBoardMapClosed;
        }

        private void OnFlySpotPicked (int id) {
            _locationPicked = id;

            // Close Map
            _gameClient.gameplayView.BoardMap.MapSpacePressed -= OnFlySpotPicked;
            _gameClient.gameplayView.BoardMap.Closed -= OnBoardMapClosed;
            _gameClient.gameplayView.CloseMapPicker();

            OpenConfirmFlyView( _locationPicked );
        }

        private void OpenConfirmFlyView ( int id ) {
            GameController gameController = SingletonMonoBehaviour<GameController>.Instance;
            FlyConfirmView viewPrefab = gameController.GetAsset<FlyConfirmView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_FLY_CONFIRM);
            // The confirm view is added to the UIScreens layer; CloseConfirmFlyView later removes
            // it from that layer by the view's name.
            _flyConfirmView = gameController.ViewManager.AddView<FlyConfirmView>( viewPrefab, "UIScreens" , true , string.Empty );

            BoardSpace space = _gameClient.boardManager.GetSpaceAtIndex(id);
            _flyConfirmView.Initialize(_gameClient, space);
            
            _flyConfirmView.Yes += OnConfirmYes;
            _flyConfirmView.No += OnConfirmNo;
        }

        private void CloseConfirmFlyView () {
            if ( _flyConfirmView != null ) {
                _flyConfirmView.Yes -= OnConfirmYes;
                _flyConfirmView.No -= OnConfirmNo;
                SingletonMonoBehaviour<GameController>.Instance.ViewManager.RemoveView( "UIScreens", _flyConfirmView.name, true);
                _flyConfirmView = null;
            }
        }

        private void OnConfirmYes () {
            CloseConfirmFlyView();

            SpaceBehaviour space = _gameClient.boardManager.GetSpaceBehaviourAtIndex(_locationPicked); 

            var values = new Dictionary<string, string>();
            values.Add("Location_Name",space.gameObject.name);
            LocalyticsManager.TagEvent("Flight_Take", values, 0L);

            Dictionary<string, object> data;
            data = new Dictionary<string, object>() { 
                { "TAKE_PLANE", true}, 
                { "LOCATION", _locationPicked } 
            };
            _gameClient.network.RaiseEvent( NetworkEventType.Host, (int)Teldelix.Dalvatia.Defines.GameEvents.Host.AIRPORT_CHOICE , data );
        }

        private void OnConfirmNo () {
            CloseConfirmFlyView();
            // Choosing No reopens the map picker for a new pick, not the airport choice view.
            OnFly();
        }

        /// <summary>
        /// Runs when the map closes without a pick. It tags the back event, reopens the choice
        /// view, and detaches both handlers through the view argument cast to BoardMapView.
        /// </summary>
        private void OnBoardMapClosed (Layer layer, View view) {

            LocalyticsManager.TagEvent("Flight_Take_BACK", null, 0L); 

            OpenAirportChoiceView ();
            (view as BoardMapView).MapSpacePressed -= OnFlySpotPicked;
            (view as BoardMapView).Closed -= OnBoardMapClosed;
        }
    }
}
