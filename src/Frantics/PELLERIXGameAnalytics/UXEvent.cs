using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// Something the user was shown or ran into, with its severity and content.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class UXEvent : KNBaseEvent
	{
		public string MessageType;
		public string Severity;
		public string Content;
	}
}
