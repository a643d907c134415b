/*
 * Plays a dice roll received in the game data and then acts on the result. Execute reads the dice
 * and the swapper flag, marks doubles, tags analytics for the local roller, then creates and
 * starts the dice animation. The animation's PopDice callback picks a banner or the plain roll
 * sound. Its Complete callback writes the HUD result, destroys the animation and switches on
 * ROLL_RESULT_ACTION. That switch can send a turn end or roll choice to the host, open a
 * move-or-swap choice view, zoom the camera before running the go-to-jail command, or run the
 * get-out-of-jail command.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Teldelix.Combustion.UI;
using Teldelix.Combustion.Utilities;
using Teldelix.Combustion.Localization;

using Teldelix.Dalvatia.UI.Views;
using Teldelix.Dalvatia.UI;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Defines;

using Teldelix.Localization.Generated;

namespace Teldelix.Dalvatia.Commands
{
    public class RollDiceCommand : ICommand
    {
    	private GameClient _gameClient;
        private GameData _gameData;
        private GameController _gameController;
        /// <summary>
        /// Holds one or two die values from "DICE"; when there are two, a second value of 0 is
        /// shown as the swapper in the result text.
        /// </summary>
        private int[] _diceRoll;
        private bool _swapperIncluded;
        /// <summary>
        /// Set only when there are two dice with equal values; it is never set back to false in
        /// this class.
        /// </summary>
        private bool _doubles;
        private Player _player;
        /// <summary>
        /// Created from the prefab for each Execute call and destroyed in OnDiceAnimationComplete.
        /// </summary>
        private DiceRollAnimation diceAnimationScript;
        /// <summary>
        /// Assigned only when the swapper choice view is shown; CloseRollChoiceView sets it back to
        /// null.
        /// </summary>
        private RollChoiceView _rollChoiceView;

        //
        // ICommand
        //
        public RollDiceCommand(){}

        public void Execute(GameClient gameClient, GameData gameData)
        {
        	_gameClient = gameClient;
            _gameData = gameData;

            _player = _gameData.Player;
            // The roller's exclamation marker is turned off as soon as the roll arrives, on every
            // client.
            _player.token.ExclamationActive = false;

            _diceRoll = _gameData.GetData<int[]>("DICE");
            _swapperIncluded = _gameData.GetData<bool>("SWAPPER");

            // Doubles need two entries: [3,3] sets the flag, [3,4] does not, and a single die [6]
            // never does.
            if (_diceRoll.Length > 1 && _diceRoll[0] == _diceRoll[1])
            {
                _doubles = true;
            }

            _gameController = GameController.Instance;

            // Tag our Analytics audit for the roll
            string rollResult_Analytic = _diceRoll[0].ToString() + " and ";

            // For example, dice [4,2] give "4 and 2", and with the swapper flag set the same roll
            // gives "4 and Sneaky Swap"; the second die is ignored in that case.
            if ( _swapperIncluded )
            {
                rollResult_Analytic = rollResult_Analytic + "Sneaky Swap";
            } 
            else if (_diceRoll.Length > 1)
            {
                rollResult_Analytic = rollResult_Analytic + _diceRoll[1].ToString();
            }

            // Only the client whose local player made the roll tags the result.
            if (gameData.Player.id == Game.inst.player.id) {
                Dictionary<string, string> rollEvent = new Dictionary<string, string>();
                rollEvent.Add("Roll_Result", rollResult_Analytic);
                LocalyticsManager.TagEvent("DiceRolled_Result", rollEvent);
            }

            DiceRollAnimation prefab_DiceRoll = _gameController.GetAsset<DiceRollAnimation>( GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.DICE_ROLL );
            diceAnimationScript = UnityEngine.Object.Instantiate<DiceRollAnimation>(prefab_DiceRoll);
            diceAnimationScript.CameraDolly = _gameController.CameraAnimator.cameraDolly;
            // Complete is attached through a lambda, while PopDice is attached directly so that
            // OnPopDice can remove it by method reference.
            diceAnimationScript.Complete += () => { this.OnDiceAnimationComplete(); };
            diceAnimationScript.PopDice += OnPopDice;

            // The animation starts only after both callbacks are attached.
            StartRollDiceAnimation();
        }

        /** Called when the dice have finished popping up. This determines what type of banner gets played */
        private void OnPopDice() 
        {
            // The handler detaches itself, so any later pop cannot cue a second banner or sound.
            diceAnimationScript.PopDice -= OnPopDice;

            // Sequencing Logic
            if ( _swapperIncluded ) {
                _gameClient.gameplayView.GameplayView.CueBanner(BannerType.SNEAKY_SWAPPER);

            } else if ( _doubles ) {
                _gameClient.gameplayView.GameplayView.CueBanner(BannerType.DOUBLES);

            } else {
                GameController.Instance.AudioManager.Play(GameDefines.Audio.GameplaySfx.DiceResults_NormalRoll, GameDefines.Audio.Channels.GameplaySfxChannel);

            }
        }

        /// <summary>
        /// The array length chooses the animation: two entries use AnimateRoll and one entry uses
        /// AnimateSingleRoll.
        /// </summary>
        private void StartRollDiceAnimation()
        {
            // Start rolling the DiceA
            if( _diceRoll.Length > 1 )
            {
                diceAnimationScript.AnimateRoll( _diceRoll[0], _diceRoll[1] );
            }
            else
            {
                diceAnimationScript.AnimateSingleRoll( _diceRoll[0] );
            }
        }

        private void OnDiceAnimationComplete()
        {
            if (_diceRoll.Length > 1)
            {
                string diceResults;

                // For example, [4,0] gives "4 AND " followed by the localized swapper text, and
                // [3,5] gives the sum "8"; a single die [6] is shown as "6" in the else branch
                // below.
                if (_diceRoll[1] == 0)
                {
                    diceResults = _diceRoll[0] + " AND " + LocalizationService.GetText(LocaleStringNames.MISC_SNEAKYSWAPPER);
                }
                else
                {
                    int sumAmount = _diceRoll[0] + _diceRoll[1];
                    diceResults = sumAmount.ToString();
                }

                if (Game.inst.player.id == _player.id)
                {
                    string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_ROLL_RESULT_SELF, new Token("player", _player.name), new Token("diceresult", diceResults));
                    _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
                }
                else
                {
                    string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_ROLL_RESULT, new Token("player", _player.name), new Token("diceresult", diceResults));
                    _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
                }
            } 
            else
            {
                if (Game.inst.player.id == _player.id)
                {
                    string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_ROLL_RESULT_SELF, new Token("player", _player.name), new Token("diceresult", _diceRoll[0].ToString()));
                    _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
                }
                else
                {
                    string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_ROLL_RESULT, new Token("player", _player.name), new Token("diceresult", _diceRoll[0].ToString()));
                    _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
                }
            }
            

            // The animation object is destroyed after the HUD text is set and before the action
            // switch; the field still holds the destroyed reference afterwards.
            UnityEngine.Object.DestroyObject(diceAnimationScript.gameObject);

            // Switch on the Roll Result Action passed down
            GameEventData.DiceRoll.eRollResultAction rollAction = _gameData.GetData<GameEventData.DiceRoll.eRollResultAction>("ROLL_RESULT_ACTION");

            switch (rollAction)
            {
                case GameEventData.DiceRoll.eRollResultAction.MOVE:
                    // For MOVE, only the roller's own client sends events or opens views; other
                    // clients show text only when the roller is jailed.
                    if (Game.inst.player.id == _player.id)
                    {
                        if (_player.inJail)
                        {
                            string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_JAIL_STAY_SELF);
                            _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR, false);

                            // The turn's end goes to the host only from the rolling player's own client.
                            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END); // skips rest of normal rolling logic
                        }
                        else
                        {
                            // With the swapper, the roller chooses in a view; without it, CHOICE 0
                            // is sent at once, the same value OnMoveChosen sends.
                            if (_swapperIncluded)
                            {
                                RollChoiceView prefab_ChoiceView = _gameController.GetAsset<RollChoiceView>(GameDefines.AssetGroups.GAME_GROUP, GameDefines.Assets.VIEW_ROLL_CHOICE);
                                _rollChoiceView = _gameClient.gameplayView.ShowCommandView( prefab_ChoiceView, true, true ) as RollChoiceView;


                                // SWAPPER_ENABLED sets whether the choice view lets the swap be
                                // used, independently of the SWAPPER flag that brought the code
                                // here.
                                bool swapperEnabled = _gameData.GetData<bool>("SWAPPER_ENABLED");

                                // The destination preview is computed from the first die alone,
                                // starting at the player's current position id.
                                int destineationSpaceIndex = _gameClient.boardManager.GetDestinationIndex(_player.PositionId, _diceRoll[0]);
                                BoardSpace destinationSpace = _gameClient.boardManager.GetSpaceAtIndex(destineationSpaceIndex);

                                _rollChoiceView.Initialize(_diceRoll[0], _gameClient, destinationSpace);
                                _rollChoiceView.Move += OnMoveChosen;
                                _rollChoiceView.UseSneakySwapper += OnSneakySwapperChosen;
                                _rollChoiceView.EnableSneakySwapper = swapperEnabled;
                            }
                            else
                            {
                                _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE_CHOICE, new Dictionary<string, object> { { "CHOICE", 0 } });
                            }
                        }
                    }
                    else
                    {
                        // A remote client shows the jail-stay text naming the roller; otherwise
                        // MOVE does nothing on remote clients.
                        if (_player.inJail)
                        {
                            string message = LocalizationService.GetText(LocaleStringNames.MESSAGE_JAIL_STAY_PARTY, new Token("player", _player.name));
                            _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
                        }
                    }
                    break;

                case GameEventData.DiceRoll.eRollResultAction.GOTO_JAIL:
                    {
                        string message = string.Empty;

                        if (_player.id == Game.inst.playerId)
                        {
                            LocalyticsManager.TagEvent("GoToJail_Doubles");

                            message = LocalizationService.GetText(LocaleStringNames.MESSAGE_JAIL_GOTOJAIL_DOUBLES_SELF);
                            _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.NEGATIVE_COLOUR, false);
                        }
                        else
                        {
                            message = LocalizationService.GetText(LocaleStringNames.MESSAGE_JAIL_GOTOJAIL_DOUBLES_PARTY, new Token("player", _player.name));
                            _gameClient.gameplayView.SetHudMessageText(message, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);
                        }

                        // Worked example: PreviousPositionId 25 gives 24/10 = 2, ids 1 to 10 give
                        // 0, and id 0 gives -1/10 = 0 under C# truncating division, with Max
                        // keeping the result at 0 or above.
                        int cameraLaneIndex = Mathf.Max(0, (_player.PreviousPositionId - 1) / 10);
                        // The jail command is deferred until this camera segment finishes, through
                        // OnZoomCameraInComplete, on every client.
                        GameController.Instance.CameraAnimator.TriggerAnimationSegment(cameraLaneIndex, 0.0f, OnZoomCameraInComplete);
                    }
                    break;

                case GameEventData.DiceRoll.eRollResultAction.FORCE_GET_OUT_OF_JAIL:
                    if (Game.inst.player.id == _player.id)
                    {
                        // Only the roller's client asks the host for the forced payment, sending
                        // USED_CARD as false.
                        _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.FORCED_TO_PAY_TO_GET_OUT_OF_JAIL, new Dictionary<string, object> { { "USED_CARD", false } });
                    }
                    break;

                case GameEventData.DiceRoll.eRollResultAction.ESCAPED_FROM_JAIL:
                    // Every client runs the get-out-of-jail command with the same client and data.
                    new GetOutOfJailCommand().Execute(_gameClient, _gameData);
                    break;
            }
        }

        /// <summary>
        /// Runs the go-to-jail command with the client and data stored by Execute, once the camera
        /// zoom completes.
        /// </summary>
        private void OnZoomCameraInComplete()
        {
            ICommand gotoJailCommand = new GotoJailCommand();
            gotoJailCommand.Execute(_gameClient, _gameData);
        }

        /// <summary>
        /// Requires an open choice view, because it dereferences _rollChoiceView; it closes the
        /// command view and detaches both choice handlers.
        /// </summary>
        private void CloseRollChoiceView()
        {
            _gameClient.gameplayView.CloseCommandView(true);

            _rollChoiceView.Move -= OnMoveChosen;
            _rollChoiceView.UseSneakySwapper -= OnSneakySwapperChosen;
            _rollChoiceView = null;
        }

        private void OnMoveChosen()
        {
            CloseRollChoiceView();

            LocalyticsManager.TagEvent("Sneaky_MOVE");

            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE_CHOICE, new Dictionary<string, object> { { "CHOICE", 0 } });
        }

        /// <summary>
        /// Gathers every other player who holds at least one passport and shows them in the
        /// passport picker; the choice view stays open until a player is picked.
        /// </summary>
        private void OnSneakySwapperChosen()
        {
            List<Guid> playersWithPassports = new List<Guid>();

            foreach (Player player in Game.inst.playerManager.Players)
            {
                if (player.id != Game.inst.player.id && player.passports.Count > 0)
                {
                    playersWithPassports.Add(player.id);
                }
            }

            string hudText = LocalizationService.GetText(LocaleStringNames.MESSAGE_START_SNEAKYSWAPPER);
            _gameClient.gameplayView.SetHudMessageText(hudText, GameplayHud.HudColour_Flag.DEFAULT_COLOUR, false);

            _gameClient.gameplayView.ShowPassportPicker(playersWithPassports, true, false, true, true, 1);
            // Both picker handlers are removed either when a player is picked or when the picker
            // closes, whichever happens first.
            _gameClient.gameplayView.PassportView.PassportSelected += OnPlayerPickedToSwapWith;
            _gameClient.gameplayView.PassportView.Closed += OnPassportViewClosed;
        }

        /// <summary>
        /// Closes the choice view, detaches the picker handlers and closes the picker, then sends
        /// CHOICE 1 to the host.
        /// </summary>
        private void OnPlayerPickedToSwapWith(List<Guid> playerId)
        {
            CloseRollChoiceView();

            LocalyticsManager.TagEvent("Sneaky_SWAP");

            _gameClient.gameplayView.PassportView.PassportSelected -= OnPlayerPickedToSwapWith;
            _gameClient.gameplayView.PassportView.Closed -= OnPassportViewClosed;
            _gameClient.gameplayView.ClosePassportPicker();

            // Only the first selected id is sent, so the list must hold at least one entry;
            // indexing an empty list would throw.
            _gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.ROLL_DICE_CHOICE, new Dictionary<string, object> { { "CHOICE", 1 }, { "SWAP_PLAYER_ID", playerId[0].ToString() } });
        }

        /// <summary>
        /// Only the picker subscriptions are dropped here; the roll choice view stays open, so the
        /// player can still choose to move.
        /// </summary>
        private void OnPassportViewClosed( Layer layer, Teldelix.Combustion.UI.View view )
        {
            (view as PassportView).PassportSelected -= this.OnPlayerPickedToSwapWith;
            (view as PassportView).Closed -= this.OnPassportViewClosed;
        }
    }
}
