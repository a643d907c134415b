/*
 * Host-side contract for handling game events and interruptible actions.
 */
namespace Teldelix.Dalvatia.Managers
{
    using System.Collections.Generic;
    using Teldelix.Dalvatia.Defines;
    using Teldelix.Dalvatia.Models;
    using Teldelix.Dalvatia.Networking;

    interface IGameManager
    {
        /// <summary>
        /// Handles one host event together with its payload and sender, and returns the resulting
        /// response.
        /// </summary>
        GameHostResponse ProcessGameEvent(GameEvents.Host gameEvent, GameData data, Player clientPlayer);
        void UpdateInterruptibleActions(List<InteruptableAction> interruptibleActions);
    }
}
