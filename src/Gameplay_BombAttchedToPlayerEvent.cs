/*
 * Event type derived from KNBaseEvent that carries one integer PlayerId.
 */
using GalvoNor;

public class Gameplay_BombAttchedToPlayerEvent : KNBaseEvent
{
    public int PlayerId;
}
