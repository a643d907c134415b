namespace Teldelix.Dalvatia.Commands
{
    using Teldelix.Dalvatia.Clients;
    using Teldelix.Dalvatia.Models;

    /// <summary>
    /// Defines an interface implemented by various game commands.
    /// </summary>
    public interface IAiCommand
    {
        /// <summary>
        /// Separate from ICommand, so one class can implement both, once for each client type.
        /// </summary>
        void Execute(AiClient gameClient, GameData gameData);
    }
}
