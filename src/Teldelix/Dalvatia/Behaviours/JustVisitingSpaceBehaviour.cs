/*
 * Places token spots on the just-visiting space, and makes landing play the base pass-through
 * highlight and sound.
 */
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
	public class JustVisitingSpaceBehaviour : SpaceBehaviour
	{
		/*
		 * PUBLIC METHODS
		*/
		#region public methods
		public override Vector3 GetSpotPosition(TokenSpot type)
		{
			switch (type)
			{
			// VISIT is the space's own origin, the same point the default case returns. SPOT_1 and
			// SPOT_2 share x 0.448 at different depths.
			case TokenSpot.VISIT:
				return transform.TransformPoint(new Vector3(0.000000f, 0.000000f, 0.000000f));
			case TokenSpot.SPOT_1:
				return transform.TransformPoint(new Vector3(0.448000f, 0.000000f, -4.500000f));
			case TokenSpot.SPOT_2:
				return transform.TransformPoint(new Vector3(0.448000f, 0.000000f, -1.770000f));
			case TokenSpot.SPOT_3:
				return transform.TransformPoint(new Vector3(-1.770000f, 0.000000f, 0.375000f));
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
