/*
 * Event type derived from KNBaseEvent that carries one integer PlayerId.
 */
using GalvoNor;
using UnityEngine.SceneManagement;

public class Gameplay_DefuseBombEvent : KNBaseEvent
{
    public int PlayerId;
}
