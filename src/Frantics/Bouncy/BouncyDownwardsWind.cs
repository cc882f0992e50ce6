/*
 * While a collider stays inside this trigger, adds a downward force scaled by
 * m_DownwardsForceModifier on every physics step to any BouncyPlayer in its free-moving state.
 */
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyDownwardsWind : MonoBehaviour
    {
        [SerializeField]
        private float m_DownwardsForceModifier = 5f;

        private void OnTriggerStay(Collider collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                var player = collider.GetComponent<BouncyPlayer>();
                if ((player != null) && player.IsInFreeMovingState)
                {
                    // Uses the default Force mode, so the resulting speed change depends on the
                    // body's mass and the fixed time step.
                    player.cachedRigidbody.AddForce(Vector3.down * m_DownwardsForceModifier);
                }
            }
        }
    }
}
