/*
 * Holds board configuration as a ScriptableObject: serialized spaces, property sets, passports and
 * the First Class passport total. The serializable BoardSpace record exposes its inspector-set
 * fields through read-only properties. Each space names the next one by id, so the spaces form the
 * movement sequence that board code walks.
 */
using System;
using Teldelix.Dalvatia.Defines;
using UnityEngine;

namespace Teldelix.Dalvatia.Gameplay {
	public sealed class BoardSpaceData : ScriptableObject {
		public BoardSpace[] spaces;
		public PropertySetInfo[] propertySets;

		[Range(0, 100), Tooltip("The total number of First Class passports that are available within a single game.")]
		public int firstClassPassportCount = 100;

		public PropertyPassport[] passports;
	}

	[Serializable]
	public class BoardSpace {
		[SerializeField]
		private SpaceType _spaceType;

		[Tooltip("The index of the space on the board. This MUST have a matching SpaceBehaviour entry on the game board prefab."), SerializeField]
		private int _id = -1;

		/// <summary>
		/// Links are ids rather than references, so following a path means looking up each NextId;
		/// both ids stay -1 until set in the inspector.
		/// </summary>
		[Tooltip("The index of the space that is next in the player movement flow. This corresponds to a matching BoardSpace entry."), SerializeField]
		private int _nextId = -1;

		/// <summary>
		/// Corner spaces are kept as waypoints when a movement path's positions are collected.
		/// </summary>
		[SerializeField]
		private bool _isCornerSpace;

		[SerializeField, Range(0, 400)]
		private int _purchasePrice;

		[SerializeField, Range(0, 300)]
		private int _baseRentValue;

		[SerializeField, Tooltip("The key used to localize the name for the board space.")]
		private string _localeKey = string.Empty;

		[SerializeField]
		private PropertyGroup _propertyGroup;

		[SerializeField]
		private eBoardSpaceLaneAnchor laneAnchor;

		public int Id { get { return _id; } }

		public int NextId { get { return _nextId; } }

		public SpaceType Type { get { return _spaceType; } }

		public bool IsCornerSpace { get { return _isCornerSpace; } }

		public int PurchasePrice { get { return _purchasePrice; } }

		public int BaseRentValue { get { return _baseRentValue; } }

		public PropertyGroup Group { get { return _propertyGroup; } }

		public string LocaleKey { get { return _localeKey; } }

		public eBoardSpaceLaneAnchor LaneAnchor { get { return laneAnchor; } }
	}
}
