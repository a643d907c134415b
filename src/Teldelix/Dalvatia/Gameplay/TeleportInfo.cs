namespace Teldelix.Dalvatia.Gameplay
{
	using UnityEngine;
	using Events;
	using Events.Core;
	using Events.Input;
	using Defines;
	using Model.Shared;
    using Utilities.Extensions;
    using Views.Animations;

	/// <summary>
	/// Plain data holder for a camera jump: where to go, which lane anchor to use, how long to idle
	/// afterward, and which dolly target to use.
	/// </summary>
	public class TeleportInfo
	{
		public Vector3 position;
		public eBoardSpaceLaneAnchor anchor;
		public float endIdleTime;
		public int dollyTargetIndex;
		public bool flying;
	}
}
