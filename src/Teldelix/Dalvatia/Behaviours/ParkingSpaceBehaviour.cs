/*
 * Places token spots on the parking space, and plays the pass-through highlight and sound when a
 * token lands.
 */
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
	public class ParkingSpaceBehaviour : SpaceBehaviour
	{
		/*
		 * PUBLIC METHODS
		*/
		#region public methods

		public override Vector3 GetSpotPosition(TokenSpot type)
		{
			switch (type)
			{
			case TokenSpot.VISIT:
				return transform.TransformPoint(new Vector3(1.010000f, 0.000000f, 1.000000f));
			// The three parking spots form a row at local z -1.177, spaced 1.457 apart and centred
			// on x 0.
			case TokenSpot.SPOT_1:
				return transform.TransformPoint(new Vector3(1.457000f, 0.000000f, -1.177000f));
			case TokenSpot.SPOT_2:
				return transform.TransformPoint(new Vector3(0.000000f, 0.000000f, -1.177000f));
			case TokenSpot.SPOT_3:
				return transform.TransformPoint(new Vector3(-1.457000f, 0.000000f, -1.177000f));
			default:
				return transform.TransformPoint(Vector3.zero);
			}
		}
		
		public override void StartLandOnAnimation()
		{
			PerformPassThroughAnimation();
		}
		#endregion
	}
}
