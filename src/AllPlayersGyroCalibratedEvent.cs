using GalvoNor;

/// <summary>
/// This should be sent only once, when all the players are calibrated. 
/// If it is sent again, it might trigger code for beginning a minigame again.
/// Minigame code will start when they get this event.
/// </summary>
public class AllPlayersGyroCalibratedEvent : KNBaseEvent
{
}
