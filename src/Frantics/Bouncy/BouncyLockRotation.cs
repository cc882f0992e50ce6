/*
 * Each frame, sets the object's world rotation to the fixed Euler angles, overriding rotation
 * inherited from its parents.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Bouncy
{
    public class BouncyLockRotation : MonoBehaviour
    {
        [SerializeField]
        Vector3 eulerRot = Vector3.zero;

        void Update()
        {
            transform.rotation = Quaternion.Euler(eulerRot);
        }
    }
}
