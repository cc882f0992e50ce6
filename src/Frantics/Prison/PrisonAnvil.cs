/*
 * Drives the anvil hanging over the Prison players. SetLiftStates tilts it through an Animator
 * Side value that Update eases toward a target. ReleaseAnvil hands the ropes and anvil over to
 * physics and either drops it or leaves it held. HideAnvil later removes it with a puff if both
 * players held on, and freezes the ropes again.
 */
using LansaRex.CameraSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityDBG.D;
using GalvoNor;

namespace Frantics.Prison
{
    public class PrisonAnvil : BaseGameObject
    {
        [SerializeField]
        private Animator m_AnvilAnimator = null;
        [SerializeField]
        private GameObject m_AnvilContraption = null;
        /// <summary>
        /// Kept kinematic until ReleaseAnvil, then made kinematic again by HideAnvil.
        /// </summary>
        [SerializeField]
        private List<Rigidbody> m_RopeEnds = new List<Rigidbody>();

        [SerializeField]
        private float m_AnimatorSideShiftSpeed = 1.0f;
        [SerializeField]
        private float m_AnimatorSideShiftDelay = 0.2f;

        [SerializeField]
        private ParticleList.ParticleSystems m_ParticlesOnDisappear = ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF_LARGE;

        /// <summary>
        /// Optional; DropAnvil checks it for null before disabling it.
        /// </summary>
        private OscillateOnAxis m_OscillateOnAxis;

        private int m_AnimatorParamId_Side;
        private int m_AnimatorParamId_IsDown;
        private int m_AnimatorParamId_Fall;

        /// <summary>
        /// Recorded by ReleaseAnvil and read by HideAnvil to decide whether the anvil disappears.
        /// </summary>
        bool m_BothPlayersHold;
        bool m_RequestedLeft, m_RequestedRight;
        /// <summary>
        /// 0.5 is level, 1 means only the left is lifted, and 0 means only the right is lifted.
        /// </summary>
        float m_TargetSideAnimatorValue = 0.5f;

        protected override void Awake()
        {
            base.Awake();

            m_OscillateOnAxis = GetComponent<OscillateOnAxis>();

            m_AnimatorParamId_Side = Animator.StringToHash("Side");
            m_AnimatorParamId_IsDown = Animator.StringToHash("IsDown");
            m_AnimatorParamId_Fall = Animator.StringToHash("Fall");
        }

        void Update()
        {
            float cur = m_AnvilAnimator.GetFloat(m_AnimatorParamId_Side);
            // This is an exponential approach: with speed 1 at 60 fps, each frame covers about
            // 1.7% of the remaining gap. Lerp clamps, so speed times deltaTime at or above 1 snaps
            // to the target.
            m_AnvilAnimator.SetFloat(m_AnimatorParamId_Side, Mathf.Lerp(cur, m_TargetSideAnimatorValue, Time.deltaTime * m_AnimatorSideShiftSpeed));
        }

        public void ReleaseAnvil(bool bothPlayersHold)
        {
            //switch rope physics on
            foreach (var rope in m_RopeEnds)
            {
                rope.isKinematic = false;
            }

            m_BothPlayersHold = bothPlayersHold;

            StartCoroutine(DropAnvil(bothPlayersHold));
        }

        /// <summary>
        /// Physics is enabled and oscillation stopped in both cases, but the fall trigger and the
        /// drop sound half a second later happen only when the players did not both hold.
        /// </summary>
        private IEnumerator DropAnvil(bool bothPlayersHold)
        {
            yield return new WaitForSeconds(PrisonRules.Instance.AnvilReleaseDelay);

            //trigger the animator fall, so the anvil drops down
            if (!bothPlayersHold) m_AnvilAnimator.SetTrigger(m_AnimatorParamId_Fall);
            
            //switch anvil rigidbody physics on
            if (cachedRigidbody != null)
            {
                cachedRigidbody.isKinematic = false;
            }
            //stop the automatic up/down thing
            if (m_OscillateOnAxis != null)
            {
                m_OscillateOnAxis.enabled = false;
            }

            yield return new WaitForSeconds(0.5f);

            if (!bothPlayersHold) AudioHelper.PlayAudio(AudioList.Sounds.PRISON_ANVILDROP);
        }

        /// <summary>
        /// The puff, the deactivation of the anvil and of its contraption happen only after a
        /// two-player hold. The ropes return to kinematic in every case.
        /// </summary>
        public void HideAnvil()
        {
            if (m_BothPlayersHold)
            {
                ParticleHelper.PlayParticleSystem(m_ParticlesOnDisappear, cachedTransform.position, Vector3.up, 3.0f);

                AudioHelper.PlayAudio(AudioList.Sounds.GEN_PUFF_SMOKE);

                cachedGameObject.SetActive(false);

                if (m_AnvilContraption != null)
                {
                    m_AnvilContraption.gameObject.SetActive(false);
                }
            }

            foreach (var rope in m_RopeEnds)
            {
                rope.isKinematic = true;
            }
        }

        /// <summary>
        /// Every collision, whatever it hits, raises a camera shake of 0.5 seconds at intensity
        /// 0.3.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera
            {
                duration = 0.5f,
                intensity = 0.3f
            });
        }

        /// <summary>
        /// The latest request is stored before starting the coroutine, so an older coroutine still
        /// waiting can detect that it was replaced.
        /// </summary>
        public void SetLiftStates(bool liftedOnLeft, bool liftedOnRight)
        {
            m_RequestedLeft = liftedOnLeft;
            m_RequestedRight = liftedOnRight;
            StartCoroutine(SetAnvilAnimatorDelayed(liftedOnLeft, liftedOnRight));
        }

        IEnumerator SetAnvilAnimatorDelayed(bool liftedOnLeft, bool liftedOnRight)
        {
            // Lifts wait m_AnimatorSideShiftDelay, but a full lowering applies at once. Lifting
            // left and then letting go within the delay lowers the anvil immediately, and the
            // delayed lift is dropped.
            if (liftedOnLeft || liftedOnRight) yield return new WaitForSeconds(m_AnimatorSideShiftDelay);
            // A newer request replaced this one while it waited.
            if (liftedOnLeft != m_RequestedLeft || liftedOnRight != m_RequestedRight) yield break;

            // IsDown is true only when neither side is lifted. Both sides lifted keeps the side
            // target at 0.5.
            m_AnvilAnimator.SetBool(m_AnimatorParamId_IsDown, !liftedOnLeft && !liftedOnRight);

            m_TargetSideAnimatorValue = 0.5f;
            if (liftedOnLeft && !liftedOnRight) m_TargetSideAnimatorValue = 1;
            if (!liftedOnLeft && liftedOnRight) m_TargetSideAnimatorValue = 0.0f;
        }
    }
}
