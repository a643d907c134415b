using UnityEngine;
using System.Collections.Generic;
using System;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Commands;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Networking;

namespace Teldelix.Dalvatia.Commands
{
	/// <summary>
	/// AI behavior after a location was bought: ends the turn once the purchase animations are done.
	/// </summary>
	public class AiLocationBoughtCommand : IAiCommand
	{
		private Teldelix.Dalvatia.Clients.AiClient _gameClient;
		private Teldelix.Dalvatia.Models.GameData _gameData;
		
		private Player _player;
		
		private bool _isFullSet;
		
		public AiLocationBoughtCommand() { }
		
		public void Execute(Teldelix.Dalvatia.Clients.AiClient gameClient, Teldelix.Dalvatia.Models.GameData gameData)
		{
			_gameClient = gameClient;
			_gameData = gameData;
			
			_player = _gameData.Player;
			
			//Test whether this is a full set.
			string[] fullSetPlayers = _gameData.GetData<string[]>("FullSetPlayers");
			
			List<Guid> fullSetPlayerIds = new List<Guid>();
			
			// Ids arrive as strings; each must be a valid Guid string or the constructor throws.
			foreach(string p in fullSetPlayers)
			{
				fullSetPlayerIds.Add( new Guid(p) );
			}
			
			_isFullSet = fullSetPlayerIds.Contains(_player.id);

			if (_isFullSet)
			{			
				//Full set purchase success dialog has wait time, subtract from host end turn delay.
				CoroutineUtils.Instance.WaitAndCallMethod(OnPurchaseAnimationsComplete, string.Empty, 3f);
			}
			else
			{					
				//wait for success banner sweep animation
				CoroutineUtils.Instance.WaitAndCallMethod(OnPurchaseAnimationsComplete, string.Empty, 6f);
			}
		}
		
		private void OnPurchaseAnimationsComplete(string data)
		{
			_gameClient.network.RaiseEvent(NetworkEventType.Host, (int)GameEvents.Host.PLAYER_TURN_END, _player.id);
		}
	}
}
