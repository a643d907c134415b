using UnityEngine;

namespace Teldelix.Dalvatia.UI.Controls
{
	/// <summary>
	/// The picture of one kind of space (MapSpaceType) on the board map, placed on each BoardMapSpace.
	/// </summary>
	public class SpaceControl : MonoBehaviour
	{
	}
}
