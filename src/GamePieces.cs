/*
 * Unity component that holds an Inspector-editable list of token GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePieces : MonoBehaviour
{
	public List<GameObject> TokenObjects = new List<GameObject>();
}
