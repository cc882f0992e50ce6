/*
 * Sends a simulated swipe for an AI player. Initialize must run first to set the message and stamp
 * the player's Guid. Swipe then raises it through KNEvents.
 */
using Frantics.Bike;
using GalvoNor;
using UnityEngine;

namespace GalvoNor.AI
{
    public class AISwipeMovement : BaseGameObject
    {
        private NetworkEvent<SwipeMessage> m_SwipeMessage;

        public void Initialize(string guid, NetworkEvent<SwipeMessage> swipeMessage)
        {
            m_SwipeMessage = swipeMessage;
            m_SwipeMessage.PlayerGuid = guid;
        }

        public void Swipe(Vector2 swipeDir)
        {
            // A zero vector means no swipe, so nothing is raised.
            if (swipeDir.x == 0 && swipeDir.y == 0)
                return;

            m_SwipeMessage.Message.Swipe = swipeDir;
            KNEvents.Instance.Raise(m_SwipeMessage);
        }

    }
}
