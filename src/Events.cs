/*
 * Event classes derived from KNBaseEvent that carry UI button input (holding state, press, and
 * release with button id and hold time), calibration completion and a server background-state
 * flag; the constructors copy their arguments into the event's public fields.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.EventSystems;

//--UI

public class HoldDownButton_OnHoldingButtonEvent : KNBaseEvent
{
    public PointerEventData pointerEventData;
    public bool holdingButton;

    public HoldDownButton_OnHoldingButtonEvent(GameObject sender, PointerEventData pointerEventData, bool holdingButton)
    {
        this.sender = sender;
        this.pointerEventData = pointerEventData;
        this.holdingButton = holdingButton;
    }
}

public class OnButtonPressedEvent : KNBaseEvent
{
    public PointerEventData pointerEventData;
    public byte ButtonID;

    /// <summary>
    /// buttonID is optional and defaults to 0, so callers with a single button can leave it out.
    /// </summary>
    public OnButtonPressedEvent(GameObject sender, PointerEventData pointerEventData, byte buttonID = 0)
    {
        this.sender = sender;
        this.pointerEventData = pointerEventData;
        ButtonID = buttonID;
    }
}

public class OnButtonReleasedEvent : KNBaseEvent
{
    public PointerEventData pointerEventData;
    public byte ButtonID;
    public float HoldedTime;

    /// <summary>
    /// Unlike the press event, the release event needs both buttonID and holdedTime; both are
    /// stored exactly as passed, with no unit conversion.
    /// </summary>
    public OnButtonReleasedEvent(GameObject sender, PointerEventData pointerEventData, byte buttonID, float holdedTime)
    {
        this.sender = sender;
        this.pointerEventData = pointerEventData;
        HoldedTime = holdedTime;
        ButtonID = buttonID;
    }
}

public class OnCalibrationCompleteEvent : KNBaseEvent
{
    /// <summary>
    /// The event carries no data of its own; its type alone is the message.
    /// </summary>
    public OnCalibrationCompleteEvent(GameObject sender)
    {
    }
}

public class OnServerBackgroundStateChangedEvent : KNBaseEvent
{
    public bool InBackground;

    public OnServerBackgroundStateChangedEvent(GameObject sender, bool inBackground)
    {
        InBackground = inBackground;
    }
}
