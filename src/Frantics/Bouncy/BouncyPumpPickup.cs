/*
 * Spinning pump pickup that turns about its Y axis by m_RotateSpeed degrees per second each frame.
 * The spawner passes it a manager reference through Initialise right after instantiating it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Frantics.Bouncy
{
	public class BouncyPumpPickup : MonoBehaviour
	{
        [SerializeField]
        private float m_RotateSpeed = 100f;

        private BouncyPumpPickupManager PickupManager { get; set; }

        private void Update()
        {
            transform.Rotate(0f, Time.deltaTime * m_RotateSpeed, 0f);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Reacts only to colliders on the GamePlayer layer that carry a BouncyPlayer.
            if (other.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
            {
                var bouncyPlayer = other.GetComponent<BouncyPlayer>();
                if (bouncyPlayer != null)
                {
                }
            }
        }

        public void Initialise(BouncyPumpPickupManager bouncyPumpPickupManager)
        {
            PickupManager = bouncyPumpPickupManager;
        }
    }
}
