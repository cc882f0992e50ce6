using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// Base of every event raised through KNEvents.
	/// </summary>
	public class KNBaseEvent
	{
		/// <summary>
		/// The object that raised the event, when the raiser sets it.
		/// </summary>
		public GameObject sender;
	}
}
