/*
 * Event type derived from KNBaseEvent that carries one string TargetPlayerGuid.
 */
using GalvoNor;
using UnityEngine;

public class Gameplay_PlayerChosenEvent : KNBaseEvent
{
    public string TargetPlayerGuid;
}
