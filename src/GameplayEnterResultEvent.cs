/*
 * Event type with no fields, so it carries no data beyond its type.
 */
using UnityEngine;
using GalvoNor;

public class GameplayEnterResultEvent : KNBaseEvent
{
    
}
