/*
 * Drives one vehicle wheel through a hinge-joint motor, which a caller sets up with
 * InitializeMotor and then switches with ActivateMotor, and reports ground contact. On Awake it
 * creates a hidden particle system, parented to the wheel, for every particle type named in its
 * per-element stats. When the wheel touches the GameplayGround layer, it tells the parent
 * HotVehicleFrame which ground element it hit, shows that element's particles and may play a
 * sound. When it leaves, it hides them all. LateUpdate keeps the particles at their recorded
 * offsets, and the parent object must carry a HotVehicleFrame.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using Frantics.Particles;
using System.Linq;

#endregion

namespace Frantics.Hot
{
    public class HotVehicleWheel : MonoBehaviour, IHotVehiclePart
    {
        #region Private Vars

        [SerializeField] private bool m_IsDefault;

        private HingeJoint2D m_HingeJoint;
        [SerializeField] private string m_DisplayName;
        private Rigidbody2D m_Body;
        [SerializeField] private Transform m_Visuals;
        [SerializeField] private WheelsType m_Type;
        [SerializeField] private WheelStats m_Stats;

        /// <summary>
        /// Captured in Awake so that EnablePhysMaterial can restore it after clearing the material
        /// to null.
        /// </summary>
        private PhysicsMaterial2D m_ActualPhysMaterial;
        private float m_DefaultAngularDrag;
        /// <summary>
        /// Angular drag used while the wheel is locked, large enough to all but stop it spinning.
        /// </summary>
        private const float LockedAngularDrag = 100000;

        #endregion

        #region Properties

        public bool IsDefault { get { return m_IsDefault; } }

        public event System.Action<Collision2D> HitGroundEvent;

        public HingeJoint2D HingeJoint
        {
            // Looks the joint up on first access and caches it, so the lookup happens once per
            // wheel.
            get
            {
                if ( m_HingeJoint == null )
                {
                    m_HingeJoint = GetComponent<HingeJoint2D>();
                }

                return m_HingeJoint;
            }
        }

        public string DisplayName { get { return m_DisplayName; } }
        public HotVehiclePartType PartType { get { return HotVehiclePartType.WHEELS; } }

        public Transform Transform
        {
            get { return transform; }
        }

        public Rigidbody2D Body
        {
            get
            {
                if ( m_Body == null )
                {
                    m_Body = GetComponent<Rigidbody2D>();
                }

                return m_Body;
            }
        }

        public Transform Visuals { get { return m_Visuals; } }
        public WheelsType Type { get { return m_Type; } }
        public WheelStats Stats { get { return m_Stats; } }

        /// <summary>
        /// Set by the owner to mark this as a driving wheel; it decides which ground slot the frame
        /// updates and whether this wheel shows element particles.
        /// </summary>
        public bool IsDriveWheels { private get; set; }

        // particles for different ground
        public Dictionary<ParticleList.ParticleSystems, FranticsParticleSystem> m_CurrentParticlesDict = 
                                    new Dictionary<ParticleList.ParticleSystems, FranticsParticleSystem>();

        /// <summary>
        /// The offset and rotation each particle had right after being parented in Awake;
        /// LateUpdate re-applies them.
        /// </summary>
        public Dictionary<FranticsParticleSystem, LansaRex.TransformValues> m_ParticlesDefaultTransforms = new Dictionary<FranticsParticleSystem, LansaRex.TransformValues>();

        #endregion

        #region Private Methods

        private void Awake()
        {
            // Body is read here, so the Rigidbody2D must already be on this object when Awake
            // runs.
            m_ActualPhysMaterial = this.Body.sharedMaterial;
            m_DefaultAngularDrag = Body.angularDrag;

            // One instance is made for each listed particle type; a type listed under two
            // modifiers would make the dictionary Add below throw.
            foreach (var mod in this.Stats.ElementModifiers)
            {
                foreach (var p in mod.ParticlesSystems)
                {
                    if (p == ParticleList.ParticleSystems.NONE)
                        continue;

                    // ParticleHelper.PlayParticleSystem auto attaches the object to global particle object!
                    var f = ParticleHelper.PlayParticleSystem(p, transform.position + Stats.ParticlesOffset, Vector3.left, -1, true);

                    // Re-parented so the effect travels with the wheel, then scaled to 0 to keep
                    // it hidden until ground contact.
                    f.transform.SetParent(this.transform);
                    f.SetScale(0f);

                    // Recorded after re-parenting, so Position is relative to the wheel while
                    // Rotation is the world rotation.
                    var def = new LansaRex.TransformValues()
                    {
                        Position = f.transform.localPosition,
                        Rotation = f.transform.rotation
                    };

                    m_ParticlesDefaultTransforms.Add(f, def);
                    m_CurrentParticlesDict.Add(p, f);
                }
            }
        }

        private void LateUpdate()
        {
            // Iterates over a copy, and skips entries whose Unity object was destroyed, because
            // those compare equal to null.
            var list = m_CurrentParticlesDict.Values.ToList();

            foreach (var p in list)
            {
                if (p == null)
                    continue;

                // Re-applying the fixed rotation every frame makes the effects follow the wheel's
                // position but not its spin.
                p.transform.position = (this.transform.position + m_ParticlesDefaultTransforms[p].Position);
                p.transform.rotation = m_ParticlesDefaultTransforms[p].Rotation;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only turns the motor on or off; its speed and torque come from InitializeMotor.
        /// </summary>
        public void ActivateMotor( bool isSpeederDown )
        {
            HingeJoint.useMotor = isSpeederDown;
        }


        public void InitializeMotor( float motorSpeed, float maxMotorTorque )
        {
            // The motor is a struct copy, so it is changed and then assigned back; it is left off
            // until ActivateMotor(true).
            var motor = HingeJoint.motor;
            motor.motorSpeed = motorSpeed;
            motor.maxMotorTorque = maxMotorTorque;
            HingeJoint.motor = motor;
            HingeJoint.useMotor = false;
        }

        #endregion

        #region Wheel Stats

        [System.Serializable]
        public class WheelElementModifier
        {
            public HotTrackGround.ElementType Element;
            public float BrakeForce;
            public float MotorModifier = 1f;
            public ParticleList.ParticleSystems[] ParticlesSystems = null;
            public bool PlaySound;
            public AudioList.Sounds SoundsId;
        }

        [System.Serializable]
        public class WheelStats
        {
            public List<WheelElementModifier> ElementModifiers;
            public Vector3 ParticlesOffset;

            /// <summary>
            /// The default list gives one modifier each for ICE, SNOW, ASPHALT and UPHILL, all with
            /// MotorModifier 1 and no particles.
            /// </summary>
            public WheelStats()
            {
                ElementModifiers = new List<WheelElementModifier>();

                ElementModifiers.Add(new WheelElementModifier { Element = HotTrackGround.ElementType.ICE });
                ElementModifiers.Add(new WheelElementModifier { Element = HotTrackGround.ElementType.SNOW });
                ElementModifiers.Add(new WheelElementModifier { Element = HotTrackGround.ElementType.ASPHALT });
                ElementModifiers.Add(new WheelElementModifier { Element = HotTrackGround.ElementType.UPHILL });
            }

            public WheelElementModifier GetModifier( HotTrackGround.ElementType element )
            {
                // Returns the first modifier for the element, or null if there is none; with the
                // default list, NORMAL gives null.
                return ElementModifiers.Where( x => x.Element == element ).FirstOrDefault();
            }
        }

        #endregion

        [System.Serializable]
        public enum WheelsType : byte
        {
            STANDARD_WHEEL = 0,

            SQUARE_WHEEL,

            BIG_WHEEL,

            SKI,

            BOUNCY_WHEEL,

            CART_WHEEL,

            SPIKY_WHEEL
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // Only objects on the GameplayGround layer count as ground; any other collision is
            // ignored here.
            if (collision.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
            {
                var trackGround = collision.gameObject.GetComponent<HotTrackGround>();
                // Ground that has no HotTrackGround component is treated as NORMAL.
                var g = trackGround != null ? trackGround.Element : HotTrackGround.ElementType.NORMAL;
                var mod = Stats.GetModifier(g);

                // Set the current ground
                transform.parent.GetComponent<HotVehicleFrame>().SetCurrentGround(collision.collider, g, IsDriveWheels);

                // Set wheel hitting
                transform.parent.GetComponent<HotVehicleFrame>().SetCurrentWheelGrounded(IsDriveWheels);

                // With no modifier for the element, particles and sound are skipped, but the frame
                // has already been told about the ground and HitGroundEvent still fires.
                if (mod != null)
                {
                    // A wheel that is not a drive wheel shows effects only when HotRules enables
                    // ElementParticlesOnBothWheels.
                    if (IsDriveWheels || HotRules.Instance.ElementParticlesOnBothWheels)
                    {
                        if (mod.ParticlesSystems != null)
                        {
                            var particles = mod.ParticlesSystems.ToList();

                            foreach (var p in particles)
                            {
                                FranticsParticleSystem particleSystem;
                                // Types that were not created in Awake are skipped; a match is
                                // revealed by restoring scale 1.
                                if (m_CurrentParticlesDict.TryGetValue(p, out particleSystem))
                                {
                                    particleSystem.SetScale(1f);
                                }
                            }
                        }


                        if (mod.PlaySound)
                        {
                            AudioHelper.PlayAudio(mod.SoundsId);
                        }
                    }
                }
                // Raised for every ground contact, after the frame update and the effects.
                if (HitGroundEvent != null)
                {
                    HitGroundEvent(collision);
                }
            }
        }
        private void OnCollisionStay2D(Collision2D collision)
        {
            // Repeats the grounded report every physics step while in contact, so the frame keeps
            // treating this wheel as grounded.
            if (collision.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
            {
                // Set wheel hitting
                transform.parent.GetComponent<HotVehicleFrame>().SetCurrentWheelGrounded(IsDriveWheels);
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            // Leaving any ground hides every particle effect on this wheel, not only the ones for
            // that element, and reports NONE for this collider.
            if (collision.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
            {
                // Hide current particles
                var particles = m_CurrentParticlesDict.Values.ToList();

                foreach (var p in particles)
                {
                    p.SetScale(0f);
                }

                // Reset the current ground
                transform.parent.GetComponent<HotVehicleFrame>().SetCurrentGround(collision.collider, HotTrackGround.ElementType.NONE, IsDriveWheels);
            }
        }

        /// <summary>
        /// With enable false, the body and every child collider lose their material and fall back
        /// to the default physics behaviour; true restores the material captured in Awake.
        /// </summary>
        public void EnablePhysMaterial(bool enable)
        {
            GetComponent<Rigidbody2D>().sharedMaterial = enable ? m_ActualPhysMaterial : null;
            GetComponent<Rigidbody2D>().collisionDetectionMode = enable ? CollisionDetectionMode2D.None : CollisionDetectionMode2D.None;
            foreach (var c in GetComponentsInChildren<Collider2D>())
            {
                c.sharedMaterial = enable ? m_ActualPhysMaterial : null;
            }
        }

        /// <summary>
        /// Locking raises the angular drag to LockedAngularDrag, and unlocking restores the drag
        /// the body had at Awake.
        /// </summary>
        public void LockWheels(bool enableLock)
        {
            Body.angularDrag = enableLock ? LockedAngularDrag : m_DefaultAngularDrag;
        }
    }
}
