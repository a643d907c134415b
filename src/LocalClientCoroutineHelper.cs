/*
 * Raises each NetworkEvent to EventRaised subscribers after a 0.1 second coroutine delay. If no
 * handler is subscribed when the delay ends, the event is dropped.
 */
using System;
using System.Collections;
using Teldelix.Dalvatia.Networking;
using UnityEngine;

public class LocalClientCoroutineHelper : MonoBehaviour
{
    public event Action<NetworkEvent> EventRaised;

    public void DelayNetworkEvent(NetworkEvent eventData)
    {
        StartCoroutine(DelayedEvent(eventData));
    }

    private IEnumerator DelayedEvent(NetworkEvent eventData)
    {
        yield return new WaitForSeconds(.1f);
        
        if (EventRaised != null)
        {
            EventRaised(eventData);
        }
    }
}
