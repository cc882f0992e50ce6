/*
 * Launches a FlapPlayer that enters this object's trigger by giving it one impulse of m_Force
 * along the object's local up axis. It also draws that direction as an arrow in the editor scene
 * view.
 */
using UnityEngine;

namespace Frantics.Flap
{
    public class FlapPusher : GalvoNor.BaseGameObject
    {
        [SerializeField]
        private float m_Force = 10f;

        private void OnTriggerEnter(Collider other)
        {
            var flapPlayer = other.GetComponent<FlapPlayer>();
            if (flapPlayer)
            {
                // The push direction follows the object's rotation, so rotating the pusher in the
                // scene aims the launch.
                Vector3 fDir = base.transform.up;
                Rigidbody rbody = flapPlayer.GetComponent<Rigidbody>();
                rbody.AddForce(fDir * m_Force, ForceMode.Impulse);
            }
        }
        
        private void OnDrawGizmos()
        {
            Vector3 origin = base.transform.position;
            Vector3 forward = base.transform.up;
                        
            int angle = 15;
            float rayLength = 0.4f;
            
            Gizmos.DrawRay(origin, forward);

            // Both arrowhead lines start at the tip, origin + up, and point back toward the
            // origin. They are yawed 15 degrees to either side and pitched 45 degrees in opposite
            // directions, and each is drawn 0.4 long.
            Vector3 r = Quaternion.LookRotation(forward) * Quaternion.Euler(-45f, 180 + angle, 0) * new Vector3(0, 0, 1);
            Vector3 l = Quaternion.LookRotation(forward) * Quaternion.Euler(45f, 180 - angle, 0) * new Vector3(0, 0, 1);

            Gizmos.DrawRay(origin + forward, r * rayLength);
            Gizmos.DrawRay(origin + forward, l * rayLength);
        }
    }
}
