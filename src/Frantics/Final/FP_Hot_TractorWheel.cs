/*
 * Puts a final-game player on a wheel that jumps when its action fires and knocks back players it
 * touches. The wheel collider is set to ignore the floor at initialization and again on each entry
 * into free movement. The jump force is three quarters of the base value.
 */
using UnityEngine;
using static AudioList;
using LansaRex;
using GalvoNor;
using Frantics.Hot;
using Frantics.MiteMex;
using Frantics.Boosts;

namespace Frantics.Final
{
    public class FP_Hot_TractorWheel : FinalPlayer
    {
        [SerializeField, Header("Wheel")]
        private Collider m_WheelCollider;

        /// <summary>
        /// For example, a base jump force of 8 becomes 6.
        /// </summary>
        protected override float JumpForce { get { return base.JumpForce * 0.75f; } }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            //activate wheel animation property to transition from driving to walking.
            SetAnimationParameter("WalkWheel", true);
            Final.Floor.IgnoreCollisionWithFloor(m_WheelCollider, true);
        }

        protected override void OnFreeMovingEnter(FSMState fromState)
        {
            base.OnFreeMovingEnter(fromState);
            Final.Floor.IgnoreCollisionWithFloor(m_WheelCollider, true);
        }

        protected override void SpecificFinalAction()
        {
            Jump();
            base.SpecificFinalAction();
        }

        protected override void OnCollisionWithOtherPlayerEnter(FinalPlayer otherPlayer) 
        {
            base.OnCollisionWithOtherPlayerEnter(otherPlayer);
            Vector3 hitDirection = (otherPlayer.cachedTransform.position - transform.position).normalized;

            if (m_IsJumping)
            {
                // Adding a unit up vector before normalizing tilts the hit upward while jumping. A
                // flat direction of (1,0,0) becomes about (0.71,0.71,0), a 45 degree lift.
                hitDirection = (hitDirection + new Vector3(0.0f, 1, 0.0f)).normalized;
            }

            // The bounce coefficient scales the unit direction, so it alone sets the knockback
            // strength.
            Vector3 finalHit = hitDirection * FinalRules.Instance.HotWheelBouncinessCoef;  //Bounce back strength

            otherPlayer.ApplyHit(finalHit, Sounds.GEN_HIT);
        }
    }
}
