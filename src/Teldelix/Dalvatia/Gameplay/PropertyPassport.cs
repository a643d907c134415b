/*
 * Serializable data for one passport stamp: its size, property group, id and the board space it
 * belongs to, all set through the inspector and read-only at runtime. Id and BoardSpaceId are -1
 * unless serialized data supplies a value.
 */
using System;
using UnityEngine;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Behaviours;
using Teldelix.Dalvatia.Defines;

namespace Teldelix.Dalvatia.Gameplay
{
	[Serializable]
	public sealed class PropertyPassport
	{
		public static readonly int FIRST_CLASS_ID = 100;

		[SerializeField]
		[Tooltip("The size of the stamp")]
		private PassportDefines.eStampSize _stampSize;
		#region Editor_Fields
		[SerializeField]
		[Tooltip("The property group this stamp belongs to")]
		private PropertyGroup _propertyGroup;

		[SerializeField]
		private int _id = -1;

		[SerializeField]
		[Tooltip("The index to a space on the board to which this passport belongs.")]
		private int _boardSpaceId = -1;
		#endregion Editor_Fields
		public int Id { get { return _id; } }
		public int BoardSpaceId { get { return _boardSpaceId; } }
		public PassportDefines.eStampSize StampSize { get { return _stampSize; } }
		public PropertyGroup PropertyGroup { get { return _propertyGroup; } }
	}
}
