/*
 * Turns calls to its two public methods into C# events, one carrying no data and one forwarding an
 * int; when nothing is subscribed, a call does nothing.
 */
using GalvoNor;
using UnityEngine;

public class AnimTrigger : BaseGameObject
{
    public event System.Action AnimTriggeredEvent;
    public event System.Action<int> AnimTriggeredEventInt;

    public void TriggerAnimEvent()
    {
        if (AnimTriggeredEvent != null)
        {
            AnimTriggeredEvent.Invoke();
        }
    }

    public void TriggerAnimEventInt(int param)
    {
        if (AnimTriggeredEventInt != null)
        {
            AnimTriggeredEventInt.Invoke(param);
        }
    }
}
