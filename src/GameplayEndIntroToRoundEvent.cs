/*
 * Event type whose only payload is the FSM state to switch to.
 */
using UnityEngine;
using GalvoNor;

public class GameplayEndIntroToRoundEvent : KNBaseEvent
{
    public FSMState ToState;
}
