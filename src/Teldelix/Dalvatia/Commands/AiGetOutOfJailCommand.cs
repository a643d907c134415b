/*
 * Lets an AI leave jail by writing a GetOutOfJail action and a Regular move type into the game
 * data, then handing that data to AiMoveToLocationCommand.
 */
using UnityEngine;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;

namespace Teldelix.Dalvatia.Commands
{
	public class AiGetOutOfJailCommand : IAiCommand
	{
		public AiGetOutOfJailCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			gameData.SetData<BoardSpaceAction>(GameEventData.MoveToLocation.ACTION, BoardSpaceAction.GetOutOfJail);
			gameData.SetData<MoveType>(GameEventData.MoveToLocation.MOVE_TYPE, MoveType.Regular);
			new AiMoveToLocationCommand().Execute(gameClient, gameData);
		}
	}
}
