/*
 * Adds the joining player from the game data to the shared player manager. It ignores a player
 * with an empty id and any id that is already registered, so a repeated join message leaves only
 * one entry.
 */
using System;

using Teldelix.Dalvatia.Clients;
using Teldelix.Dalvatia.Gameplay;
using Teldelix.Dalvatia.Managers;
using Teldelix.Dalvatia.Models;

namespace Teldelix.Dalvatia.Commands
{
    public class PlayerJoinedCommand : ICommand
    {
        public PlayerJoinedCommand() { }

        public void Execute(GameClient gameClient, GameData gameData)
        {
            Player player = gameData.Player;

            if (player.id == Guid.Empty){
                return;
            }

            PlayerManager playerManager = Game.inst.playerManager;

            if(playerManager.Exists(player.id) == false)
            {
                playerManager.AddPlayer(player);
            }
        }
    }
}
