/*
 * Declares an event type with no data, so only its type carries meaning.
 */
using GalvoNor;

namespace Frantics.Core
{
	public class TutorialPhoneStartLoopEvent : KNBaseEvent
	{
	}
}
