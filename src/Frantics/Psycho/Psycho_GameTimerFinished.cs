using GalvoNor;

namespace Frantics.Psycho
{
	/// <summary>
	/// Raised by PsychoGameState when the round's time is up, before the donuts explode; the
	/// player manager moves every player to the end of the round.
	/// </summary>
	public class Psycho_GameTimerFinished : KNBaseEvent
	{
	}
}
