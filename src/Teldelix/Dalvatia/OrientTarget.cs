/*
 * Serializable settings for turning toward a target transform.
 */
using UnityEngine;

namespace Teldelix.Dalvatia {	
	/// <summary>
	/// Lets Unity serialize these public fields inside components.
	/// </summary>
	[System.Serializable]
	public struct OrientTarget
	{
		public enum eOrientTowards
		{
			UP,
			DOWN,
			LEFT,
			RIGHT
		}
		
		public float			turnDelay;
		public float			turnTime;
		public Transform    	target;
		public AnimationCurve 	easeCurve;
		public eOrientTowards	orientTowards;
	}
}
