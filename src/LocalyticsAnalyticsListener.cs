/*
 * On wake, passes its game object and a shared static flag to the agent, then calls the analytics
 * instance.
 */
using UnityEngine;

public class LocalyticsAnalyticsListener : MonoBehaviour
{
	static bool _instanceFound = false;
	
	void Awake()
	{
		LocalyticsAnalyticsAgent.RetainGameObject(ref _instanceFound, gameObject, GetType().ToString());
		
		LocalyticsAnalytics.Instance();
	}

}
