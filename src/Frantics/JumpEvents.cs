/*
 * Payload classes for events raised through GalvoNor.KNEvents.Instance.Raise. Each derives from
 * GalvoNor.KNBaseEvent and carries only public fields, which the raiser fills with an object
 * initializer; GenericCollisions, for example, fills in player IDs and the Unity Collision.
 */
using UnityEngine;

namespace Frantics
{
    namespace MiteMex
    {
        /// <summary>
        /// Containers for the jump, dash, collision and throw events raised through
        /// GalvoNor.KNEvents. Each nested class is one event type.
        /// </summary>
        public class JumpEvents
        {
            public class JumpStart : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class JumpEnd : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class CallJump : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class InterruptJump : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class DashForward : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class DashForwardStart : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class DashForwardEnd : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
            }

            public class DashCollision : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
                /// <summary>
                /// Holds the other player's PlayerID when a player is hit; GenericCollisions sets
                /// it to -1 when the hit object is not a player.
                /// </summary>
                public int m_HittedPlayerID;
                /// <summary>
                /// The Collision that OnCollisionEnter received, so listeners can read contact
                /// points and normals.
                /// </summary>
                public Collision collisionInfo;
            }
            public class OtherPlayerCollision : GalvoNor.KNBaseEvent
            {
                public int m_PlayerID;
                /// <summary>
                /// Unity calls OnCollisionEnter on both bodies, so when two players collide each
                /// raises this event, with the two IDs swapped.
                /// </summary>
                public int m_HittedPlayerID;
                public Collision collisionInfo;
            }
            public class CallThrow : GalvoNor.KNBaseEvent
            {
                public GameObject objectToThrow;
                public Vector3 direction;
                public float magnitude;
                public ForceMode forceMode;
            }

            public class ThrowStart : GalvoNor.KNBaseEvent
            {
                public GameObject objectToThrow;
            }
        }
    }
}
