/*
 * Plain data for one teleport: position, lane anchor, end idle time, dolly target index and flying
 * flag.
 */
namespace Teldelix.Dalvatia.Gameplay
{
	using UnityEngine;
	using Events;
	using Defines;

	public class TeleportInfo
	{
		public Vector3 position;
		public eBoardSpaceLaneAnchor anchor;
		public float endIdleTime;
		public int dollyTargetIndex;
		public bool flying;
	}
}
