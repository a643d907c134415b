/*
 * Rejects every UI raycast, so pointer events pass through this object's graphics.
 */
using UnityEngine;

public class IgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {

        return false;
    } 

}
