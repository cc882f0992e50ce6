/*
 * Gives a final-game player a foam finger and makes its action a jump. The finger is hidden at
 * final death and shown again on reset. When the rocket finger boost is attached, its electro pin
 * becomes the line renderer's second point, so the line runs to that pin.
 */
using Frantics.Boosts;
using UnityEngine;
using GalvoNor;

namespace Frantics.Final
{
    public class FP_Rocket_PointyFinger : FinalPlayer
    {
        [SerializeField]
        private FinalThrusterFoamFinger m_Finger;
        [SerializeField]
        private LansaRex.LineRendererFromTransforms m_LineRenderer;

        #region Action
        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            Jump();
#pragma warning restore 0612
            base.SpecificFinalAction();
        }
        #endregion Action

        protected override void OnDeadEnter(FSMState fromState)
        {
            base.OnDeadEnter(fromState);

            // Hide finger, if dead
            if (NumberOfLives <= 0)
            {
                // The finger is hidden only when no lives remain.
                m_Finger.gameObject.SetActive(false);
            }
        }

        public override void Reset()
        {
            m_Finger.gameObject.SetActive(true);
            base.Reset();
        }

        // override attach boost to assign the electropin to the line renderer
        public override void AttachBoost(BoostItem boost, bool resetTimer = true)
        {
            base.AttachBoost(boost, resetTimer);

            if(boost.ItemType == BoostType.Rocket_Finger_FinalGame)
            {
                // Replaces index 1, so the renderer's Points must hold at least two entries.
                m_LineRenderer.Points[1] = (boost as FinalRocketPointyFingerBoostItem).ElectroPin;
            }
        }
    }
}
