/*
 * After a 1.5 second delay, an AI player on an airport space tells the host whether it takes a
 * plane; it does so only when its money covers the airport cost, and then it also sends the space
 * chosen by AiLogic. Execute stores the client, game data and player in fields so the delayed
 * callback can read them.
 */
using UnityEngine;
using System.Collections.Generic;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands
{
	public class AiAirportCommand : IAiCommand
	{
		private Teldelix.Dalvatia.Clients.AiClient _gameClient;
		private Teldelix.Dalvatia.Models.GameData _gameData;
		
		private Player _player;

		public AiAirportCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_gameClient = gameClient;
			_gameData = gameData;
			_player = gameData.Player;
			
			// Execute returns at once, and DelayedAirportLogic ignores the empty string it is
			// passed.
			CoroutineUtils.Instance.WaitAndCallMethod(DelayedAirportLogic, string.Empty, 1.5f);
		}
		
		private void DelayedAirportLogic(string data)
		{
			// Equality counts as affordable, so a player holding exactly the airport cost still
			// takes the plane.
			if (_player.money >= GameDefines.Costs.AIRPORT_COST)
			{
				int selectedId = AiLogic.AirportChoice(_gameClient, _player.id, GameDefines.Costs.AIRPORT_COST);
				
				Teldelix.Dalvatia.Clients.AiClient.Print("AirportChoice Space ID: " + selectedId);
				
				Dictionary<string, object> eventData = new Dictionary<string, object>()
				                                       {
				                                       	{ "TAKE_PLANE", true },
						{ "LOCATION", selectedId }
				                                       };
				
				_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.AIRPORT_CHOICE, eventData, _player.id);
			}
			else
			{			
				// Both branches raise the same host event for the player's id; only the payload
				// differs, with LOCATION sent only when TAKE_PLANE is true.
				Dictionary<string, object> eventData = new Dictionary<string, object>()
				                                       {
				                                       	{ "TAKE_PLANE", false }
				                                       };
				
				_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.AIRPORT_CHOICE, eventData, _player.id);
			}
		}
	}
}
