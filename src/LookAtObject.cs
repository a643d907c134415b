/*
 * Each LateUpdate, turns this object so its forward and up axes match those of the assigned
 * target, copying its orientation. Nothing happens without a target.
 */
using UnityEngine;

public class LookAtObject : MonoBehaviour 
{
    [SerializeField]
    private GameObject _lookAtMe;

    public GameObject LookAtMe
    {
        get { return _lookAtMe; }
        set { _lookAtMe = value; }
    }

	void LateUpdate() 
    {
        if (_lookAtMe != null)
        {
            this.gameObject.transform.LookAt(this.transform.position + _lookAtMe.transform.rotation * Vector3.forward, _lookAtMe.transform.rotation * Vector3.up);
        }
	}
}
