/*
 * Serializable per-group settings holding a display color and the rent for a fully owned set, all
 * edited in the inspector and read-only at runtime.
 */
using Teldelix.Combustion.Extensions;
using Teldelix.Combustion.Utilities;
using Teldelix.Dalvatia.Gameplay;
using System;
using UnityEngine;

namespace Teldelix.Dalvatia.Gameplay
{
	[Serializable]
	public sealed class PropertySetInfo
	{
		#region EditorFields
		[SerializeField]
		private PropertyGroup _group;

		/// <summary>
		/// The Range attribute only limits inspector editing to 0 through 500, and no setter exists
		/// here to change the value.
		/// </summary>
		[SerializeField]
		[Range(0, 500)]
		private int _fullOwnedRent;

		[SerializeField]
		private Color _color = Color.magenta;
		#endregion EditorFields

		public PropertyGroup Group { get { return _group;} }
		public Color Color { get { return _color; } }
		public int FullOwnedRent { get { return _fullOwnedRent; } }
	}
}
