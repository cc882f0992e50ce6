/*
 * Declares an event type with no data, so only its type carries meaning.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	public class OnLevelWillEndEvent : KNBaseEvent
	{
		
	}
}
