/*
 * Event type with no data; listeners react to its type alone.
 */
namespace Frantics.Ice
{
    using GalvoNor;
    using UnityEngine;
    using UnityEngine.Events;

    public class RoundEndedEvent : KNBaseEvent {}
}
