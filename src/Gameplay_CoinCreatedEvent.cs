/*
 * Event type that carries the GameObject of a newly created coin.
 */
using UnityEngine;
using GalvoNor;

public class Gameplay_CoinCreatedEvent : KNBaseEvent
{
    public GameObject CoinGameObject;
}
