/*
 * Asset holding the editable card list that CardManager.Initialize splits into decks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Teldelix.Dalvatia.Gameplay.Cards
{
	public sealed class CardData : ScriptableObject
	{
		public List<Card> cards;
	}
}
