/*
 * Gives a final-game player a baseball bat. The action forwards a smash press to the bat boost
 * item. Any trigger entered by another FinalPlayer stuns it and knocks it away and upward, at most
 * once per 0.2 seconds.
 */
using Frantics.Boosts;
using UnityEngine;
using static AudioList;
using Frantics.MiteMex;
using LansaRex;

namespace Frantics.Final
{
    public class FP_Kings_BaseballBat : FinalPlayer
    {
        float m_LastHitTimeStamp = 0;
        FinalKingsBaseballBatBoostItem m_BatBoostItem;

        #region Action
        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            CheckForButtonPressBrakes();
#pragma warning restore 0612

            if (BatBoostItem != null)
            {
                BatBoostItem.SmashButtonDown();
            }
        }

        #endregion Action

        #region Movement

        protected override void OnTriggerEntered(Collider other)
        {
            base.OnTriggerEntered(other);
            // The timestamp is shared by all targets, so a second player entering within 0.2
            // seconds of a hit is not struck.
            if (Time.time - m_LastHitTimeStamp > 0.2f)
            {
                var player = other.GetComponentInParent<FinalPlayer>();
                if (player == null || player == this)
                    return;
                // For example, with a vertical factor of 0.5, a target straight along x gives
                // (1,0.5,0), which normalizes to about (0.89,0.45,0) before being scaled by the
                // force.
                Vector3 hitDirection = (player.transform.position - cachedTransform.position).normalized + Vector3.up * FinalRules.Instance.BaseballBatVerticalFactor;
                float force = FinalRules.Instance.BaseballBatForcePower;

                Vector3 hit = hitDirection.normalized * force;
                player.SetStunned();
                player.ApplyHit(hit, Sounds.KINGS_BASEBALL_BAT_HIT);
                m_LastHitTimeStamp = Time.time;
            }
        }

        #endregion Movement

        /// <summary>
        /// Finds the bat item among the children, including inactive ones, on first use and caches
        /// it. It keeps searching while none is found.
        /// </summary>
        private FinalKingsBaseballBatBoostItem BatBoostItem
        {
            get
            {
                if(m_BatBoostItem == null)
                {
                    m_BatBoostItem = GetComponentInChildren<FinalKingsBaseballBatBoostItem>(true);
                }
                return m_BatBoostItem;
            }
        }
    }
}
