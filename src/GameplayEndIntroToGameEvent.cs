/*
 * Event type whose only payload is the FSM state to switch to.
 */
using UnityEngine;
using GalvoNor;

public class GameplayEndIntroToGameEvent : KNBaseEvent
{
    public FSMState ToState;
}
