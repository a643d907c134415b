/*
 * Front and back faces for Dalvatia and chance cards.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using Teldelix.Dalvatia.Defines;
using Teldelix.Dalvatia.Gameplay.Cards;

public enum CardView {
	FRONT_DALVATIA, 
	BACK_DALVATIA, 
	FRONT_CHANCE, 
	BACK_CHANCE
}
