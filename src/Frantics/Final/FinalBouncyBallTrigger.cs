/*
 * Forwards each trigger entry to the FP_Bouncy_Ball found on a parent, which it caches once in
 * Awake.
 */
namespace Frantics.Final
{
    using UnityEngine;

    using GalvoNor;

    public class FinalBouncyBallTrigger : BaseGameObject
    {

        protected override void Awake()
        {
            base.Awake();
            m_Player = GetComponentInParent<FP_Bouncy_Ball>();
        }

        void OnTriggerEnter(Collider other)
        {
            if (!m_Player) return;
            m_Player.NearbyGroundDetected();
        }

        private FP_Bouncy_Ball m_Player;
    }
}
