using UnityEngine;
using UnityEngine.Networking;

/**
 * Generic class for all cooldown complete messages
 * */
public class GenericTimerCooldownCompleteMessage : MessageBase
{
}

/// <summary>
/// Carries no fields; the message type alone signals the event.
/// </summary>
public class SabotageCooldownCompleteMessage : MessageBase
{
}
