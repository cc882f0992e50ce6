/*
 * Kills a free-moving player as soon as its collider enters this object's trigger volume.
 */
using UnityEngine;


namespace Frantics.Bouncy
{
    public class BouncyOutOfBounds : MonoBehaviour
    {
        private void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                var bouncyPlayer = collider.GetComponentInParent<BouncyPlayer>();
                // Players that are not in the free-moving state can overlap this trigger without
                // being killed.
                if (bouncyPlayer != null && bouncyPlayer.IsInFreeMovingState)
                {
                    bouncyPlayer.Kill();
                }
            }
        }
    }
}
