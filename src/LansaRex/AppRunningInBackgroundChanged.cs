/*
 * Event type derived from KNBaseEvent that carries one background-running flag.
 */
namespace LansaRex
{
	public class AppRunningInBackgroundChanged : GalvoNor.KNBaseEvent
	{
		public bool AppRunningInBackground;
	}
}
