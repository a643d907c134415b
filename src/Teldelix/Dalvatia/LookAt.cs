using UnityEngine;

namespace Teldelix.Dalvatia
{
  public class LookAt : MonoBehaviour
  {
    public Transform target;
  
  	// Update is called once per frame
  	void Update () 
    {
  		// Re-aims every frame so the object keeps facing target as either one moves.
  		transform.LookAt (target);
  	}
  }
}
