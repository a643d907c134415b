/*
 * Sends a player's token to jail in a chain of animation callbacks. The jailed player's own client
 * shows a go-to-jail banner, the token's current space plays its go-to-jail animation, and the
 * token is then teleported to the jail anchor of the board's jail space. Only the jailed player's
 * client shows the bars and raises PLAYER_TURN_END to the host, either after the token arrives or
 * at once when the board has no jail space.
 */
using Teldelix.Combustion.Localization;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;
using Teldelix.Dalvatia.Networking;
using Teldelix.Dalvatia.UI;

namespace Teldelix.Dalvatia.Commands
{
    public sealed class GotoJailCommand : ICommand
    {
        private GameClient _gameClient;
        private Player _player;

        private PlayerToken _playerToken;
        private SpaceBehaviour _jailSpace;

        public GotoJailCommand() {}

        public void Execute(GameClient client, GameData gameData)
        {
            _gameClient = client;
            _player = gameData.Player;

            if (Game.inst.player.id == _player.id)
            {
                _gameClient.gameplayView.GameplayView.CueBanner(BannerType.GO_TO_JAIL);
            }

            _jailSpace = _gameClient.boardManager.GetSpaceBehaviourForType(SpaceType.JAIL);
            if (_jailSpace != null)
            {
                _playerToken = _player.token;
                // The handler is attached to the same CurrentSpace it is later removed from; the
                // token has not moved yet, so the space is unchanged.
                _playerToken.CurrentSpace.AnimationComplete += OnGoToJailAnimationComplete;
                _playerToken.CurrentSpace.GoToJailAnimation();
            }
            else
            {
                // Debug warning - there is probably no jail space on this board
                if (Game.inst.player.id == _player.id)
                {
                    _gameClient.network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.PLAYER_TURN_END);
                }
            }
        }

        private void OnGoToJailAnimationComplete()
        {
            _playerToken.CurrentSpace.AnimationComplete -= OnGoToJailAnimationComplete;

            // Arrived is subscribed before Teleport is called, so the arrival callback can reach
            // OnTokenMoved.
            _playerToken.Arrived += OnTokenMoved;
            _playerToken.Teleport(_jailSpace, eBoardSpaceLaneAnchor.JAIL, 3f, false, -1);
        }

        private void OnTokenMoved()
        {
            _playerToken.Arrived -= OnTokenMoved;

            // Show jail bars
            if (Game.inst.player.id == _player.id)
            {
                _gameClient.gameplayView.ShowJailBars(true);
            }

            // Acknowledge done with jail
            if (Game.inst.player.id == _player.id)
            {
                _gameClient.network.RaiseEvent(NetworkEventType.Host, (byte)GameEvents.Host.PLAYER_TURN_END);
            }
        }
    }
}
