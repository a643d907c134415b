using UnityEngine;
using System;

using Teldelix.Combustion;
using ExitGames.Client.Photon.LoadBalancing;

namespace Teldelix.Dalvatia.Networking
{
	public class NetworkingUtils
	{
		public static string RandomString(int length)
		{
			// Letters and digits, excluding some that might be interpretted weird
			string possibleChars = "ABCDEFGHJKLMNOPQRSTUWXWZ12346789";

			string roomString = string.Empty;
			for (int g = 0; g < length; g++) {
				// The integer overload of Random.Range excludes its upper bound, so every index
				// from 0 to Length - 1 can be picked.
				roomString += possibleChars[UnityEngine.Random.Range(0, possibleChars.Length)];
			}

			// Check for any bad words
			while (!IsNameValid(roomString)) {
				roomString = RandomString(length);
			}

			return roomString;
		}

		private static bool IsNameValid(string roomName)
		{
			bool status = false;
			// Only an exact whole-string match is rejected, case-insensitively.
			switch (roomName.ToUpper()) {
				// Would be extremely upsetting for player
				case "FUCK":
				case "SHIT":
				case "PISS":
				case "DICK":
				case "CUNT":
					status = false;
					break;
				
				default:
					status = true;
					break;
			}

			return status;
		}
	}
}
