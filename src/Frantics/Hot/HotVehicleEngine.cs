/*
 * Holds an engine part's tuning and drives its visual effects and spring cooldown. EngineStats
 * groups the serialized settings for drive, push and spring propulsion, and MaxForce and
 * ProgressBarDuration are derived from them. Awake creates a particle system at the particle
 * point, parents it to the engine and scales it to zero. ShowVisuals then switches particle
 * emission, particle scale, the renderer effect and the animator flag together, and OnEnable turns
 * them all off. FireSpring sets a cooldown end time that IsSpringReady compares with Time.time,
 * and ResetSpring clears it.
 */
using System;
using System.Linq;
using UnityEngine;
using JetBrains.Annotations;
using Microsoft.Win32.SafeHandles;
using Frantics.Particles;

namespace Frantics.Hot
{
    public class HotVehicleEngine : MonoBehaviour, IHotVehiclePart
    {
        [Serializable]
        public class EngineStats
        {
            public HotVehicleEngine.PropulsionType PropulsionType;
            public AudioList.Sounds SoundsId;
            public ParticleList.ParticleSystems ParticleId;

            [Header("Drive motor")]
            public float MaxMotorTorque;
            public float MotorSpeed;

            [Header("Push (+Spring) motor")]
            public float PushForce;
            public float PushForceAngle;
            public float PushAnglularMomentum;

            [Header("Non-instant push force configurations")]
            public bool PushForceUsesCurve;
            public AnimationCurve PushCurve;
            public bool LoopPushForceCurve;
            [Tooltip("Time before engine is at full force, after being at turned off (set to 0 for instant)")]
            public float PushTimeBeforeFullForce;
            [Tooltip("Time before engine is turned off, after being at full force (set to 0 for instant cooldown)")]
            public float PushTimeForCooldown;

            [Header("Spring motor")]
            public float Cooldown;
            /// <summary>
            /// These defaults apply to new instances; serialized values in the Inspector replace
            /// them.
            /// </summary>
            public float MinSoundPitch = 0.5f;
            public float MaxSoundPitch = 1.5f;
        }

        [SerializeField]
        private bool m_IsDefault;
        public bool IsDefault => m_IsDefault;

        [SerializeField]
        private string m_DisplayName;
        public string DisplayName => m_DisplayName;

        public HotVehiclePartType PartType => HotVehiclePartType.ENGINE;

        public Transform Transform => transform;

        private Rigidbody2D m_Body;
        public Rigidbody2D Body
        {
            get
            {
                if (m_Body == null)
                {
                    m_Body = GetComponent<Rigidbody2D>();
                }

                return m_Body;
            }
        }

        [SerializeField]
        private Transform m_Visuals;
        public Transform Visuals => m_Visuals;

        [Serializable]
        public enum EngineType : byte
        {
            DRIVE_STANDARD,
            JET,
            SUPERJET,
            PROPELLOR,
            SPRING,
            HELICOPTER,
            OLD,
            ONEBURST,
            DIESEL
        }

        [Serializable]
        public enum PropulsionType : byte
        {
            DRIVE,
            PUSH_FORCE,
            SPRING,
            ONEBURST,
        }

        [SerializeField]
        public EngineType m_Type;

        public EngineType Type => m_Type;

        [SerializeField]
        private EngineStats m_Stats;
        public EngineStats Stats => m_Stats;

        private FixedJoint2D m_FixedJoint;
        public FixedJoint2D FixedJoint
        {
            get
            {
                if (m_FixedJoint == null)
                {
                    m_FixedJoint = GetComponent<FixedJoint2D>();
                }

                return m_FixedJoint;
            }
        }

        private float m_SpringReadyTimer;
        /// <summary>
        /// The check is strictly greater than. For example, firing at time 10 with Cooldown 2 makes
        /// the spring ready after 12; after ResetSpring it is ready as soon as time is above 0.
        /// </summary>
        public bool IsSpringReady => Time.time > m_SpringReadyTimer;

        public bool IsOneBurstActive { get; set; } = false;

        [SerializeField]
        private Transform m_ParticlesPoint;

        [SerializeField]
        private ParticleSystem m_Particles;

        [SerializeField]
        private Renderer m_RendererEffect;

        [SerializeField]
        private Animator m_MotorAnimator;

        private float m_AssembleTimer = 0;
        private bool m_IsAssemblePart = false;

        public float ProgressBarDuration
        {
            get
            {
                // The duration is the time of the curve's last key, so keys at 0, 0.5 and 1.2 give
                // 1.2. The curve needs at least one key, because Last throws on an empty array.
                if (Type == EngineType.ONEBURST)
                {
                    return Stats.PushCurve.keys.Last().time;
                }

                // -1 is returned for every engine type other than ONEBURST.
                return -1;
            }
        }

        public float MaxForce
        {
            get
            {
                float maxForce = 0;
                if (Stats.PushForceUsesCurve)
                {
                    // Uses the highest key value, not the last one; keys valued 0, 800 and 300
                    // give 800. For a curve with no keys, FirstOrDefault returns a default
                    // Keyframe whose value is 0.
                    maxForce = Stats.PushCurve.keys.OrderByDescending(x => x.value).FirstOrDefault().value;
                }
                else
                {
                    maxForce = Stats.PushForce;
                }

                return maxForce;
            }
        }

        private FranticsParticleSystem m_PRTSystem;

        private void Awake()
        {
            // The particle system is created only when an id and a point are both set; otherwise
            // m_PRTSystem stays null and ShowVisuals skips it.
            if (Stats.ParticleId != ParticleList.ParticleSystems.NONE && m_ParticlesPoint)
            {
                m_PRTSystem = ParticleHelper.PlayParticleSystem(Stats.ParticleId, m_ParticlesPoint.position, -m_ParticlesPoint.right, -1f, true, null, false);
                m_PRTSystem.transform.SetParent(this.transform);
                // Scale 0 keeps it hidden until ShowVisuals scales it up.
                m_PRTSystem.SetScale(0f);
            }
        }

        private void OnEnable()
        {
            // Runs after Awake, so the created system is already there, and every re-enable starts
            // with the effects off.
            ShowVisuals(false);
        }

        public void ShowVisuals(bool on, bool usePushForce = false, float forceFraction = 0, bool isAssemblePart = false)
        {
            // Each call resets the assemble flag and its timer, whatever on is.
            m_IsAssemblePart = isAssemblePart;
            m_AssembleTimer = 0;

            if (m_Particles != null)
            {
                var emission = m_Particles.emission;
                emission.enabled = on;
            }

            if (m_PRTSystem != null)
            {
                // With usePushForce, forceFraction is passed as the scale even when on is false;
                // otherwise the scale is 1 for on and 0 for off.
                if (usePushForce)
                {
                    m_PRTSystem.SetScale(forceFraction);
                }
                else
                {
                    m_PRTSystem.SetScale(on ? 1f : 0f);
                }
            }

            if (m_RendererEffect != null)
            {
                m_RendererEffect.enabled = on;
            }

            if (m_MotorAnimator != null)
            {
                // The animator's Activate bool follows on.
                m_MotorAnimator.SetBool("Activate", on);
            }
        }

        public void FireSpring()
        {
            // Stores the absolute time at which the cooldown ends, not the time remaining.
            m_SpringReadyTimer = Time.time + m_Stats.Cooldown;

            // On each fire, the first Animator on this object or its children is looked up and its
            // Spring state is played.
            var anim = GetComponentInChildren<Animator>();
            if (anim)
            {
                anim.Play("Spring");
            }

            if (m_Particles != null)
            {
                // Playing the system fires the spring particles whatever emission ShowVisuals last
                // set.
                m_Particles.Play();
            }
        }

        public void ResetSpring()
        {
            m_SpringReadyTimer = 0;
        }

        /// <summary>
        /// Can be called from the component's Inspector context menu to show the assemble visuals.
        /// </summary>
        [ContextMenu("TEST Show Assemble Visuals")]
        private void TEST_ShowAssembleVisuals()
        {
            ShowVisuals(true, false, 0f, true);
        }
    }
}
