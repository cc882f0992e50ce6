/*
 * Declares an event class with no members beyond those of KNBaseEvent.
 */
namespace Frantics
{
    public class LeaveAfterDisconnect : GalvoNor.KNBaseEvent
    {
    }
}
