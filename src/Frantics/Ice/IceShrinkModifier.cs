/*
 * Wraps a target transform in this object so the target can be scaled down and back up, with its
 * Rigidbody's mass scaled by the curve's final value. SetTarget must run first: it parents the
 * target under this transform and finds the Rigidbody. Shrink then starts a timed cycle.
 * LateUpdate advances that cycle through shrinking, holding for a lifetime and growing back,
 * raising a shrunk event and an unshrunk event at the two ends. RemoveTarget puts the target back
 * under this object's parent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using Frantics;
using Frantics.Ice;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Ice
{
    public class IceShrinkModifier : BaseGameObject, IIceSceneContextInjector
    {
        private enum State
        {
            Idle,
            Shrink,
            Shrinked,
            Unshrink
        }

        private State m_State = State.Idle;
        private Rigidbody m_Rigidbody;
        private float m_MassMultiplier;
        /// <summary>
        /// Runs from 0 to 1 in each animated phase and is used as the curve time.
        /// </summary>
        private float m_ShrinkProgression;
        private bool m_TargetSet = false;
        /// <summary>
        /// Seconds left in the Shrinked phase, reloaded by each Shrink() call.
        /// </summary>
        private float m_LifeTime = 1;

        /// <summary>
        /// True in every phase except Idle, so it is already true while the shrink animation plays
        /// and stays true during the grow-back.
        /// </summary>
        public bool Shrinked { get { return m_State != State.Idle; } }

        public IceSceneContext IceSceneContext { get; set; }
        #region Events
        public class ShrinkedEvent : KNBaseEvent { }

        public class UnshrinkedEvent : KNBaseEvent { }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        void LateUpdate()
        {
            switch (m_State)
            {
                case State.Idle:
                    break;
                case State.Shrink:
                    // Scale is set from the curve before advancing, so the first frame uses time
                    // 0. The clamp keeps the scale within 0 to 1 whatever the curve holds.
                    cachedTransform.localScale = Vector3.one * Mathf.Clamp01(IceRules.Instance.ShrinkRayShrinkingCurve.Evaluate(m_ShrinkProgression));

                    m_ShrinkProgression += Time.deltaTime * IceRules.Instance.ShrinkRayShrinkingSpeed;

                    if (m_ShrinkProgression >= 1)
                    {
                        // Reset so the Unshrink phase starts its curve from time 0.
                        m_ShrinkProgression = 0;
                        m_State = State.Shrinked;

                        KNEvents.Instance.Raise(new ShrinkedEvent() { sender = gameObject });
                    }
                    break;
                case State.Shrinked:

                    m_LifeTime -= Time.deltaTime;

                    if (m_LifeTime <= 0)
                    {
                        // Unshrink() changes the state, so this branch runs only once per cycle.
                        Unshrink();
                    }

                    break;
                case State.Unshrink:
                    // Remember the child's world position and re-centre the child, then move this
                    // object onto that spot. The grow-back then scales around wherever the target
                    // moved while shrunk, not around the old pivot.
                    var pos = cachedTransform.GetChild(0).position;
                    cachedTransform.GetChild(0).localPosition = Vector3.zero;
                    cachedTransform.localScale = Vector3.one * Mathf.Clamp01(IceRules.Instance.ShrinkRayUnshrinkingCurve.Evaluate(m_ShrinkProgression));
                    cachedTransform.position = pos;
                    

                    // Grow-back uses the same speed as shrinking; e.g. a speed of 2 takes about
                    // 0.5 s per phase.
                    m_ShrinkProgression += Time.deltaTime * IceRules.Instance.ShrinkRayShrinkingSpeed;

                    if(m_ShrinkProgression >= 1)
                    {
                        m_State = State.Idle;

                        KNEvents.Instance.Raise(new UnshrinkedEvent() { sender = gameObject });
                    }

                    break;
            }

        }
        
        public void SetTarget(Transform target)
        {
            if(target != null)
            {
                // Scale is reset before taking the target's position and parent, so the target
                // joins at full size and keeps its world transform when reparented.
                cachedTransform.localScale = Vector3.one;
                cachedTransform.position = target.position;
                cachedTransform.SetParent(target.parent, true);
                target.SetParent(cachedTransform, true);
                m_TargetSet = true;
                // Searched only after the target is a child, so the search also covers the
                // target's own Rigidbody.
                m_Rigidbody = cachedGameObject.GetComponentInChildren<Rigidbody>();
            }
        }

        public void RemoveTarget()
        {
            // Scale is restored before the child is moved out, so it leaves at its original world
            // size.
            cachedTransform.localScale = Vector3.one;
            if (m_TargetSet)
            {
                cachedTransform.GetChild(0).SetParent(cachedTransform.parent, true);
                m_TargetSet = false;
            }
            cachedTransform.SetParent(null);
        }

        public void Shrink()
        {
            m_ShrinkProgression = 0;
            m_LifeTime = IceRules.Instance.ShrinRayLifeTime;
            m_State = State.Shrink;

            if(m_Rigidbody != null)
            {
                // The mass factor equals the shrink curve's last key value, which is the final
                // scale. E.g. a last key of 0.5 turns mass 10 into 5, and Unshrink's 1/0.5 brings
                // it back to 10.
                m_MassMultiplier = IceRules.Instance.ShrinkRayShrinkingCurve.keys[IceRules.Instance.ShrinkRayShrinkingCurve.keys.Length - 1].value;
                m_Rigidbody.mass *= m_MassMultiplier;
            }
        }

        public void Unshrink()
        {
            if (m_Rigidbody != null)
            {
                m_Rigidbody.mass *= 1 / m_MassMultiplier;
            }

            m_State = State.Unshrink;
            // If called mid-shrink, the grow-back resumes from the current progression instead of
            // 0; the clamp keeps that value in 0..1.
            m_ShrinkProgression = Mathf.Clamp01(m_ShrinkProgression);
        }

    }
}
