/*
 * Event type that carries the GameObject of a coin that was removed.
 */
using UnityEngine;
using GalvoNor;

public class Gameplay_CoinRemovedEvent : KNBaseEvent
{
    public GameObject CoinGameObject;
}
