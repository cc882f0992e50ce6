/*
 * Forwards any trigger entry on this object to the BouncyPlayer found in its parents as nearby
 * ground; without such a parent, entries are ignored.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyBallTrigger : BaseGameObject
    {
        private BouncyPlayer m_Player;

        protected override void Awake()
        {
            base.Awake();
            m_Player = this.GetComponentInParent<BouncyPlayer>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!m_Player)
            {
                return;
            }
            m_Player.NearbyGroundDetected();
        }
    }
}
