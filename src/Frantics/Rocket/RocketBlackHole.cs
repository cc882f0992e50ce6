/*
 * A trigger volume that catches colliders on the "GamePlayer" layer and phases out the owning
 * RocketPlayer. After m_PhaseOutDuration seconds it phases the player back in at the next spawn
 * point and launches the frame along that spawn's forward direction at m_ExitPhaseOutSpeed.
 */
using System.Collections;
using UnityEngine;

namespace Frantics.Rocket
{
    public class RocketBlackHole : MonoBehaviour
    {
        [SerializeField]
        private SpawnManager m_Spawns;
        [SerializeField]
        private float m_PhaseOutDuration = .5f;
        [SerializeField]
        private float m_ExitPhaseOutSpeed = 5f;

        private void OnTriggerEnter(Collider coll)
        {
            if (coll.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                // Searches upward from the hit collider, so any child collider of the player's
                // hierarchy triggers the effect.
                var player = coll.GetComponentInParent<RocketPlayer>();
                player.SetPhasedOut(true);
                StartCoroutine(DelayedReturn(player));
            }
        }

        private IEnumerator DelayedReturn(RocketPlayer player)
        {
            yield return new WaitForSeconds(m_PhaseOutDuration);

            player.SetPhasedOut(false);
            var spawnPoint = m_Spawns.GetNextSpawnPoint();
            player.Frame.transform.position = spawnPoint.position;
            // Overwrites the frame's velocity, so speed carried into the hole is discarded.
            player.Frame.Body.velocity = m_ExitPhaseOutSpeed * spawnPoint.forward;
        }
    }
}
