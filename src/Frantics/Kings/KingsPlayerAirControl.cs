/*
 * Adds sideways air steering while the component is active: activation subscribes to this player's
 * axis messages, and deactivation unsubscribes. The latest message is kept, and each physics step
 * adds velocity along X from it.
 */
using UnityEngine;
using Frantics.PlayerComponents;

namespace Frantics.Kings
{
    public class KingsPlayerAirControl : PlayerBaseComponent
    {
        [SerializeField]
        float           m_Acceleration = 5f;
        GyroAxisMessage m_CurrentAxis;

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnSetActive()
        {
            base.OnSetActive();

            if(Active)
            {
                SceneContext.PlayerManager.AddListenerForAxis(m_ServerPlayer.Guid, OnUpdateAxis);
            }
            else
            {
                SceneContext.PlayerManager.RemoveListenerForAxis(m_ServerPlayer.Guid, OnUpdateAxis);
            }
        }

        void RandomImpulse()
        {
        }

        void OnUpdateAxis(GyroAxisMessage axis)
        {
            if (!b_Active)
                return;

            m_CurrentAxis = axis;
        }

        void FixedUpdate()
        {
            if (!b_Active || m_CurrentAxis == null)
                return;

            float miniMovement = m_CurrentAxis.GetCalculatedX();

            Vector3 vel = Vector3.left * miniMovement;

            // Positive input pushes toward -X. With input 1, acceleration 5 and a 0.02 s step,
            // velocity changes by 0.1 per step.
            cachedRigidbody.velocity += vel * m_Acceleration * Time.fixedDeltaTime;
        }
    }
}
