/*
 * Caches the Canvas on its parent in Awake; Remove destroys that canvas's game object, and with it
 * this view.
 */
using Teldelix.Dalvatia;
using Teldelix.Dalvatia.UI;
using Teldelix.Combustion;
using Teldelix.Combustion.UI;
using UnityEngine;

public class InitialLoadingView : MonoBehaviour
{
    private Canvas _parentCanvas;
	
	#region Initialization
	void Awake()
	{
        _parentCanvas = transform.parent.GetComponent<Canvas>();
	}
	#endregion

    public void Remove()
    {
        Destroy(_parentCanvas.gameObject);
    }
}
