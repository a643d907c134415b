/*
 * Lays out the go-to-jail space's spots with the same offsets as the Go space. Landing plays the
 * pass-through highlight, and there is no landing effect to stop.
 */
using UnityEngine;

namespace Teldelix.Dalvatia.Behaviours
{
	public class GotoJailSpaceBehaviour : SpaceBehaviour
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
				return transform.TransformPoint(new Vector3(-1.010000f, 0.000000f, 1.070000f));
			case TokenSpot.SPOT_1:
				return transform.TransformPoint(new Vector3(2.489000f, 0.000000f, -0.948000f));
			case TokenSpot.SPOT_2:
				return transform.TransformPoint(new Vector3(2.469000f, 0.000000f, -2.229000f));
			case TokenSpot.SPOT_3:
				return transform.TransformPoint(new Vector3(0.979000f, 0.000000f, -2.729000f));
			default:
				return transform.TransformPoint(Vector3.zero);
			}
		}

        public override void StartLandOnAnimation()
        {
            PerformPassThroughAnimation();
        }
		
		/// <summary>
		/// Left empty because stopping has nothing to undo here. The base jail-lights sequence
		/// hides its own lights.
		/// </summary>
		public override void StopAnimation()
		{
		}
		#endregion
	}
}
