/*
 * Turns a player into a projectile while this component is enabled: enabling sets mass 100 and
 * starts the jump animation, and disabling restores mass 1, ends the animation and re-enables
 * KingsPlayerSmash. StartFly gives the launch velocity. The first hit on a player, or on ground
 * tagged "Ground" while in the air, disables the component again.
 */
using UnityEngine;
using Frantics.Avatars;

namespace Frantics.Kings
{
    public class KingsPlayerBullet : MonoBehaviour
    {
        [SerializeField]
        float m_ExtraForce = 25;
        PlayerAvatarView    m_AvatarView;
        bool b_InAir;
        Rigidbody   m_Rigidbody;
        /// <summary>
        /// Mass applied while flying. Because StartFly uses VelocityChange, launch speed does not
        /// depend on it.
        /// </summary>
        float mass = 100;

        void Awake()
        {
            m_Rigidbody = GetComponent<Rigidbody>();
        }

        void OnEnable()
        {
            m_AvatarView = GetComponent<Avatars.PlayerAvatar>().AvatarView;
            b_InAir = true;
            SetAnimationTrigger("Jump C START");
            m_Rigidbody.mass = mass;
        }

        void OnDisable()
        {
            b_InAir = false;
            m_Rigidbody.mass = 1;
            SetAnimationTrigger("Jump C END");
            KingsPlayerSmash smash;
            if((smash = GetComponent<KingsPlayerSmash>()) != null)
            {
                smash.enabled = true;
            }
        }

        void Update()
        {

        }

        void SetAnimationTrigger(string anim)
        {
            m_AvatarView.TriggerAnimation(anim);
        }

        void ResetAnimationTrigger(string anim)
        {
            m_AvatarView.ResetAnimationTrigger(anim);
        }

        void OnCollisionEnter(Collision colInfo)
        {
            if (!this.enabled)
                return;

            Frantics.PlayerComponents.ServerPlayer pl = colInfo.collider.gameObject.GetComponent<Frantics.PlayerComponents.ServerPlayer>();
            if (pl != null)
            {
                // The impulse points from this player toward the one hit, scaled by m_ExtraForce.
                // With the default 25, direction (0.6, 0.8, 0) gives (15, 20, 0), which is clamped
                // to (15, 15, 0).
                Vector3 direction = (pl.transform.position - transform.position).normalized;
                Vector3 force = ExtraForceClamp(direction * m_ExtraForce);
                pl.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
                // After hitting a player, the projectile stops and disables itself, which runs
                // OnDisable.
                m_Rigidbody.velocity = Vector3.zero;
                m_Rigidbody.angularVelocity = Vector3.zero;
                this.enabled = false;
            }

            // Landing on "Ground" while in the air ends the flight without any impulse.
            if (b_InAir && colInfo.collider.CompareTag("Ground"))
            {
                b_InAir = false;
                this.enabled = false;
            }
        }

        private Vector3 ExtraForceClamp(Vector3 force)
        {
            return new Vector3(force.x, Mathf.Clamp(force.y, 0, 15), force.z);
        }

        public void StartFly(Vector3 direction, float duration)
        {
            // Launch speed grows linearly from 10 at duration 0 to 30 at duration 2, and stays at
            // 30 beyond that. Duration 1 gives 20.
            float force = Mathf.Lerp(10, 30, duration / 2);
            D.GameLog.Invoke("Player shooted from cannon : duration = " + duration + ", force = " + force);
            m_Rigidbody.AddForce(direction * force, ForceMode.VelocityChange);
        }
    }
}
