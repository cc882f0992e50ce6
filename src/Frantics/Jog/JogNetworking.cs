/*
 * Registers the Jog level's two network messages, client state updates and swipes, each paired
 * with the event type it arrives as, under this level's ID.
 */
using LansaRex;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Jog
{
    public class JogStateUpdateMessageEvent : NetworkEvent<JogClientState> { }
    public class JogSwipeMessageMessageEvent : NetworkEvent<global::SwipeMessage> { }

    public class JogNetworking : LevelNetworking
    {
        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            NetworkSender.Instance.RegisterMessage<JogClientState, JogStateUpdateMessageEvent>(this.LevelId, true);
            NetworkSender.Instance.RegisterMessage<global::SwipeMessage, JogSwipeMessageMessageEvent>(this.LevelId, false);
        }
    }
}
