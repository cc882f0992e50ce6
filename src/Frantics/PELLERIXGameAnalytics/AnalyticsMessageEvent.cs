using System.Collections.Generic;
using GalvoNor;

namespace Frantics.PELLERIXGameAnalytics
{
	/// <summary>
	/// A free-form event: its type names it and Data holds its values by name.
	/// Raised by WWSGAHelper; WWSGAManager sends it to the analytics service.
	/// </summary>
	public class AnalyticsMessageEvent : KNBaseEvent
	{
		public string MessageType;
		public Dictionary<string, object> Data;
	}
}
