using GalvoNor;

namespace Frantics.Psycho
{
	/// <summary>
	/// Raised by PsychoGameState when a round is reset; the player manager puts the players back.
	/// </summary>
	public class Psycho_RoundReset : KNBaseEvent
	{
	}
}
