namespace Teldelix.Dalvatia.Commands
{
    using Teldelix.Dalvatia.Clients;
    using Teldelix.Dalvatia.Models;
    using UnityEngine;

    /// <summary>
    /// Defines an interface implemented by various game commands.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Runs against a GameClient. AI commands go through IAiCommand instead.
        /// </summary>
        void Execute(GameClient gameClient, GameData gameData);
    }
}
