/*
 * Spins its rigidbody around the Y axis at a fixed rate during physics steps.
 */
using GalvoNor;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Chair
{
    [RequireComponent(typeof(Rigidbody))]
    public class ChairSpinner : BaseGameObject
    {
        Rigidbody m_Rigidbody;

        [SerializeField]
        float m_RotationSpeed = 180.0f;

        public Rigidbody Rigidbody
        {
            get
            {
                if (m_Rigidbody == null)
                {
                    m_Rigidbody = GetComponent<Rigidbody>();
                }
                return m_Rigidbody;
            }
        }

        private void FixedUpdate()
        {
            // Degrees per second times the fixed step: 180 at a 0.02 s step turns 3.6 degrees per
            // physics update.
            Quaternion deltaRotation = Quaternion.Euler(0f, m_RotationSpeed * Time.fixedDeltaTime, 0f);
            Rigidbody.MoveRotation(Rigidbody.rotation * deltaRotation);
        }
    }
}
