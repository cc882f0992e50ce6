/*
 * Kills a free-moving player whose collider leaves this object's trigger volume, so the play area
 * is this trigger's inside.
 */
using UnityEngine;


namespace Frantics.Bouncy
{
    public class BouncyOppositeOutOfBounds : MonoBehaviour
    {
        private void OnTriggerExit(Collider collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                // The collider may sit on a child object, so the BouncyPlayer is searched for up
                // the hierarchy.
                var bouncyPlayer = collider.GetComponentInParent<BouncyPlayer>();
                if (bouncyPlayer != null && bouncyPlayer.IsInFreeMovingState)
                {
                    bouncyPlayer.Kill();
                }
            }
        }
    }
}
