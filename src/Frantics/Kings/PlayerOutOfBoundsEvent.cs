/*
 * Defines an event type that carries one player index.
 */
namespace Frantics.Kings
{
	public class PlayerOutOfBoundsEvent : GalvoNor.KNBaseEvent
	{
		public int PlayerIndex;
	}

}
