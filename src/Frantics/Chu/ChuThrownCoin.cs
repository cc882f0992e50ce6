/*
 * Coin that stays hidden until Show, then copies a soft parent's pose while kinematic. Throw waits
 * m_ThrowDelay seconds, hands the coin to physics with a launch velocity and spin, adds extra
 * downward acceleration each frame, and hides it m_DisableDelay seconds later. Show resets the
 * coin so it can be thrown again.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Chu
{
    [RequireComponent(typeof(Rigidbody))]
    public class ChuThrownCoin : BaseGameObject
    {
        [SerializeField]
        private Transform m_SoftParent;

        private new Rigidbody m_Rigidbody;

        private bool b_Thrown = false;

        private Quaternion m_RotationOffset = Quaternion.identity;

        [SerializeField]
        private float m_AdditionalGravity = 3.0f;

        [SerializeField]
        private float m_ThrownTorque = 8.0f;

        [SerializeField]
        private Vector3 m_ThrownForce = new Vector3(0, 2, -1);

        [SerializeField]
        private float m_ThrowDelay = 1.0f;
        [SerializeField]
        private float m_DisableDelay = 5.0f;

        protected override void Awake()
        {
            base.Awake();

            m_Rigidbody = GetComponent<Rigidbody>();

            // Stores the inverse of the soft parent's starting rotation. The coin's rotation is
            // identity while the parent keeps that pose, and it turns only by how far the parent
            // has turned since Awake.
            m_RotationOffset = Quaternion.Inverse(m_SoftParent.transform.rotation);

            // Deactivating here keeps the coin hidden until Show.
            gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
        }

        [ContextMenu("Show")]
        public void Show()
        {
            gameObject.SetActive(true);

            b_Thrown = false;

            // Kinematic while held so the physics simulation does not fight the pose copied each
            // Update.
            m_Rigidbody.isKinematic = true;

            transform.position = m_SoftParent.transform.position;
            transform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
        }

        void Update()
        {
            if (!b_Thrown)
            {
                // Debug
                if (Input.GetKeyDown(KeyCode.T))
                {
                    Throw();
                }

                transform.position = m_SoftParent.transform.position;
                transform.rotation = m_SoftParent.transform.rotation * m_RotationOffset;
            }
            else
            {
                m_Rigidbody.AddForce(Vector3.down * m_AdditionalGravity, ForceMode.Acceleration);
            }
        }

        [ContextMenu("Throw")]
        public void Throw()
        {
            Invoke("DelayedThrow", m_ThrowDelay);
        }

        private void DelayedThrow()
        {
            b_Thrown = true;

            m_Rigidbody.isKinematic = false;
            // With the default force (0, 2, -1) the velocity change is (0, 6, -3).
            m_Rigidbody.AddForce(m_ThrownForce * 3, ForceMode.VelocityChange);
            m_Rigidbody.AddRelativeTorque(Vector3.right * m_ThrownTorque, ForceMode.VelocityChange);

            Invoke("Disable", m_DisableDelay);
        }

        private void Disable()
        {
            gameObject.SetActive(false);
        }
    }
}
