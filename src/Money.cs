using UnityEngine;

/// <summary>
/// Holds animation targets for a money graphic. Callers read these fields and move it with
/// UpdatePosition.
/// </summary>
public class Money : MonoBehaviour
{

    #region Properties
    //initialize final info
    public Vector2 finalVector;
    public float transitionTime;
    public float delayTime; // allow to animate in, wait then start animating out.
    #endregion

    #region Public

    /// <summary>
    /// Expects a RectTransform on this object. Otherwise the cast gives null and the call throws.
    /// </summary>
    public void UpdatePosition(Vector2 v)
    {
        (this.gameObject.transform as RectTransform).anchoredPosition = v;
    }

    #endregion

}
