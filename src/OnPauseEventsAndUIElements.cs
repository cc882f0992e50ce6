/*
 * Defines two event types: one carries the server's pause flag, the other marks a skip-button
 * press and stores its sender.
 */
using GalvoNor;
using UnityEngine;

public class OnServerPauseChangedEvent : KNBaseEvent
{
    public bool Paused;
    public OnServerPauseChangedEvent(GameObject sender, bool paused)
        : base()
    {
        Paused = paused;
    }
}

public class OnSkipButtonPressedEvent : KNBaseEvent
{
    public OnSkipButtonPressedEvent(GameObject sender)
        : base()
    {
        this.sender = sender;
    }
}
