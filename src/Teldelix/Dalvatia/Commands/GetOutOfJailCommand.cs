/*
 * Handles a player leaving jail. Execute posts a HUD message worded for the local player or for
 * someone else, and only on the leaving player's own client shows the money transfer and removes
 * the jail bars. It then tells the jail space how many players are flagged in jail and plays its
 * effect animation. When that animation finishes, OnJailAnimationComplete writes a GetOutOfJail
 * action and a regular move type into the same GameData and hands it to a new
 * MoveToLocationCommand, so those two keys must be set before that command runs.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.UI;


namespace Teldelix.Dalvatia.Commands
{
    public sealed class GetOutOfJailCommand : ICommand
    {
        private GameClient _gameClient;
        private GameData _gameData;

        private SpaceBehaviour _jailSpace;
        private Player _player;

        public GetOutOfJailCommand() {}

        public void Execute(GameClient gameClient, GameData gameData)
        {
            _gameClient = gameClient;
            _gameData = gameData;
            _player = gameData.Player;

            if (Game.inst.player.id == _gameData.Player.id)
            {
                string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_JAIL_LEAVE_SELF);
                _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.POSITIVE_COLOUR);
            }
            else
            {
                string message = LocalizationService.GetText(Teldelix.Localization.Generated.LocaleStringNames.MESSAGE_JAIL_LEAVE_PARTY, new Token("player", _gameData.Player.name));
                _gameClient.gameplayView.SetHudMessageText(message, Teldelix.Dalvatia.UI.GameplayHud.HudColour_Flag.DEFAULT_COLOUR);
            }

            // Data
            ETransferData transferData = gameData.GetAsETransferData("ETransferData");

            // Local player? Award some cash
            if (Game.inst.player.id == _gameData.Player.id)
            {
                // The money display is skipped when the payload has no transfer data, but the jail
                // bars are still removed.
                if (transferData != null)
                {
                    _gameClient.gameplayView.ShowMoney(transferData);
                }

                _gameClient.gameplayView.ShowJailBars (false);
            }

            // Determine who else is in jail (including us) so the jail animation will play for those affected
            System.Collections.Generic.List<Player> players = Game.inst.playerManager.Players;
            // Counts every player whose inJail flag is set, with no special case for the leaving
            // player, so the jail space receives the total number currently flagged.
            int jailPlayersCount = 0;

            // Don't forget us
            for (int p = 0; p < players.Count; p++)
            {
                if (players[p].inJail)
                {
                    jailPlayersCount++;
                }
            }

            _jailSpace = _gameClient.boardManager.GetSpaceBehaviourForType(SpaceType.JAIL);
            _jailSpace.peopleInJail = jailPlayersCount;

            _jailSpace.PerformEffectAnimation (false);
            _jailSpace.AnimationComplete += OnJailAnimationComplete;
        }

        private void OnJailAnimationComplete()
        {
            // Detaching first keeps a later jail animation from starting a second move for this
            // command.
            _jailSpace.AnimationComplete -= OnJailAnimationComplete;

            // These keys go into the shared GameData so that MoveToLocationCommand treats this as
            // a regular move out of jail.
            _gameData.SetData<BoardSpaceAction>("ACTION", BoardSpaceAction.GetOutOfJail);
            _gameData.SetData<MoveType>("MOVE_TYPE", MoveType.Regular);

            // Let the move command do the hard work of making the user move the right amount of spaces and do other transactions automatically
            MoveToLocationCommand moveToLocationCommand = new MoveToLocationCommand();
            moveToLocationCommand.Execute(_gameClient, _gameData);
        }
    }
}
