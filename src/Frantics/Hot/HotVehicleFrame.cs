#region

using System;
using Frantics.Avatars;
using Frantics.PlayerComponents;
using UnityEngine;

#endregion

namespace Frantics.Hot
{
    /// <summary>
    /// The body of a vehicle: carries the engine, the two wheels, the boost item and the driver,
    /// keeps track of the wheels and the head touching the ground, and drives the vehicle with its
    /// engine each fixed step while the speeder is held.
    /// </summary>
    public class HotVehicleFrame : MonoBehaviour, IHotVehiclePart
    {
        #region Private Vars

        [SerializeField] private bool m_IsDefault;
        [SerializeField] private string m_DisplayName;
        [SerializeField] private FrameType m_Type;
        [SerializeField] private Transform m_Visuals;

        [Header("Attach points")]
        [SerializeField] private Transform m_EnginePoint;
        [SerializeField] private Transform m_DriveWheelPoint;
        [SerializeField] private Transform m_SupportWheelPoint;
        [SerializeField] private Transform m_BoostItemPoint;
        [SerializeField] private Transform m_AvatarSeat;

        /// <summary>
        /// The collider around the driver's head; its ground contacts set IsHeadTouchingGround.
        /// </summary>
        [SerializeField] private Collider2D m_HeadCollider;

        private Rigidbody2D m_Body;
        private HotVehicleEngine m_Engine;
        private HotVehicleWheel m_DriveWheel;
        private HotVehicleWheel m_SupportWheel;
        private HotVehicleBoostItem m_BoostItem;

        private bool m_IsDriveWheelGrounded;
        private bool m_IsSupportWheelGrounded;
        private HotTrackGround.ElementType m_DriveWheelGround = HotTrackGround.ElementType.NONE;

        /// <summary>
        /// How much of the push force is on, from 0 to 1; it ramps up while the speeder is held
        /// and down once it is released.
        /// </summary>
        private float m_PushFraction;
        private float m_SpeederHeldTime;
        private bool m_WasSpeederDown;

        #endregion

        #region Properties

        [Serializable]
        public enum FrameType : byte
        {
            GOKART,
            FORMULA,
            MONSTER_TRUCK,
            LONG,
            TABLE,
            GLIDER
        }

        public bool IsDefault { get { return m_IsDefault; } }
        public string DisplayName { get { return m_DisplayName; } }
        public HotVehiclePartType PartType { get { return HotVehiclePartType.FRAME; } }
        public Transform Transform { get { return transform; } }
        public Transform Visuals { get { return m_Visuals; } }
        public FrameType Type { get { return m_Type; } }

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

        public HotVehicleEngine Engine { get { return m_Engine; } }
        public HotVehicleWheel DriveWheel { get { return m_DriveWheel; } }
        public HotVehicleWheel SupportWheel { get { return m_SupportWheel; } }

        public ServerPlayer Player { get; set; }

        public int WheelsOnGroundCount { get { return (m_IsDriveWheelGrounded ? 1 : 0) + (m_IsSupportWheelGrounded ? 1 : 0); } }

        public bool IsHeadTouchingGround { get; private set; }

        /// <summary>
        /// Raised when the frame itself (not a wheel) hits the ground.
        /// </summary>
        public event Action<Collision2D> HitGroundEvent;

        #endregion

        #region Public Methods

        /// <summary>
        /// Mounts the parts on the frame's attach points: the wheels turn on hinges and the engine
        /// is fixed to the frame's body, the boost item and the driver ride on the frame. A null
        /// avatar leaves the driver where it is.
        /// </summary>
        public void AttachParts(HotVehicleEngine engine, HotVehicleWheel driveWheel, HotVehicleWheel supportWheel, HotVehicleBoostItem boostItem, PlayerAvatarView avatar)
        {
            m_Engine = engine;
            Attach(engine.transform, m_EnginePoint);
            engine.FixedJoint.connectedBody = Body;

            m_DriveWheel = driveWheel;
            m_SupportWheel = supportWheel;
            AttachWheel(driveWheel, m_DriveWheelPoint, true);
            AttachWheel(supportWheel, m_SupportWheelPoint, false);
            driveWheel.InitializeMotor(engine.Stats.MotorSpeed, engine.Stats.MaxMotorTorque);

            m_BoostItem = boostItem;
            if (boostItem != null)
            {
                Attach(boostItem.transform, m_BoostItemPoint);
            }

            if (avatar != null)
            {
                Attach(avatar.transform, m_AvatarSeat);
            }

            m_IsDriveWheelGrounded = m_IsSupportWheelGrounded = false;
            engine.ShowVisuals(false);
        }

        /// <summary>
        /// Removes the vehicle: its parts and the frame itself.
        /// </summary>
        public void ClearParts()
        {
            foreach (Component part in new Component[] { m_Engine, m_DriveWheel, m_SupportWheel, m_BoostItem })
            {
                if (part != null)
                {
                    Destroy(part.gameObject);
                }
            }
            m_Engine = null;
            m_DriveWheel = m_SupportWheel = null;
            m_BoostItem = null;
            Destroy(gameObject);
        }

        public void LockWheels(bool enableLock)
        {
            m_DriveWheel.LockWheels(enableLock);
            m_SupportWheel.LockWheels(enableLock);
        }

        public void EnablePhysMaterials(bool enable)
        {
            m_DriveWheel.EnablePhysMaterial(enable);
            m_SupportWheel.EnablePhysMaterial(enable);
        }

        /// <summary>
        /// The race starts with the engine cold: the spring is ready and no push is built up.
        /// </summary>
        public void RaceStarted()
        {
            m_Engine.ResetSpring();
            m_Engine.IsOneBurstActive = false;
            m_PushFraction = 0f;
            m_SpeederHeldTime = 0f;
            m_WasSpeederDown = false;
        }

        /// <summary>
        /// Runs the engine for one fixed step. A drive engine turns the drive wheel's motor, at the
        /// speed the ground under it allows; a push engine pushes the frame along its angle; a
        /// spring kicks the vehicle off the ground once per cooldown; a one-burst engine pushes
        /// along its curve once per press. A glider frame lifts while in the air.
        /// </summary>
        public void UpdateEngine(bool isSpeederDown)
        {
            HotVehicleEngine.EngineStats stats = m_Engine.Stats;
            float dt = Time.fixedDeltaTime;
            bool pressed = isSpeederDown && !m_WasSpeederDown;
            m_SpeederHeldTime = isSpeederDown ? m_SpeederHeldTime + dt : 0f;
            m_WasSpeederDown = isSpeederDown;

            HotVehicleWheel.WheelElementModifier modifier = m_DriveWheel.Stats.GetModifier(m_DriveWheelGround);
            float motorModifier = modifier != null ? modifier.MotorModifier : 1f;

            switch (stats.PropulsionType)
            {
                case HotVehicleEngine.PropulsionType.DRIVE:
                    m_DriveWheel.InitializeMotor(stats.MotorSpeed * motorModifier, stats.MaxMotorTorque);
                    m_DriveWheel.ActivateMotor(isSpeederDown);
                    m_PushFraction = isSpeederDown ? 1f : 0f;
                    m_Engine.ShowVisuals(isSpeederDown);
                    break;

                case HotVehicleEngine.PropulsionType.PUSH_FORCE:
                    float force;
                    if (stats.PushForceUsesCurve)
                    {
                        Keyframe[] keys = stats.PushCurve.keys;
                        float curveLength = keys.Length > 0 ? keys[keys.Length - 1].time : 0f;
                        float time = stats.LoopPushForceCurve && curveLength > 0f ? m_SpeederHeldTime % curveLength : m_SpeederHeldTime;
                        force = isSpeederDown ? stats.PushCurve.Evaluate(time) : 0f;
                    }
                    else
                    {
                        float ramp = isSpeederDown ? stats.PushTimeBeforeFullForce : stats.PushTimeForCooldown;
                        float step = ramp > 0f ? dt / ramp : 1f;
                        m_PushFraction = Mathf.Clamp01(m_PushFraction + (isSpeederDown ? step : -step));
                        force = stats.PushForce * m_PushFraction;
                    }
                    m_PushFraction = force / Mathf.Max(m_Engine.MaxForce, 0.0001f);
                    Push(stats, force * motorModifier, m_PushFraction, ForceMode2D.Force);
                    m_Engine.ShowVisuals(m_PushFraction > 0f, true, m_PushFraction);
                    break;

                case HotVehicleEngine.PropulsionType.SPRING:
                    m_PushFraction = 0f;
                    if (isSpeederDown && m_Engine.IsSpringReady && WheelsOnGroundCount > 0)
                    {
                        m_Engine.FireSpring();
                        m_PushFraction = 1f;
                        Push(stats, stats.PushForce, m_PushFraction, ForceMode2D.Impulse);
                    }
                    break;

                case HotVehicleEngine.PropulsionType.ONEBURST:
                    if (pressed && !m_Engine.IsOneBurstActive)
                    {
                        m_Engine.IsOneBurstActive = true;
                        m_SpeederHeldTime = 0f;
                    }
                    m_PushFraction = 0f;
                    if (m_Engine.IsOneBurstActive)
                    {
                        float burst = stats.PushCurve.Evaluate(m_SpeederHeldTime);
                        m_PushFraction = burst / Mathf.Max(m_Engine.MaxForce, 0.0001f);
                        Push(stats, burst, m_PushFraction, ForceMode2D.Force);
                        // The burst lasts as long as the button is held, up to the curve's end.
                        m_Engine.IsOneBurstActive = isSpeederDown && m_SpeederHeldTime < m_Engine.ProgressBarDuration;
                    }
                    m_Engine.ShowVisuals(m_Engine.IsOneBurstActive, true, m_PushFraction);
                    break;
            }

            if (modifier != null && modifier.BrakeForce > 0f && m_IsDriveWheelGrounded)
            {
                Body.AddForce(-Body.velocity * modifier.BrakeForce);
            }

            if (m_Type == FrameType.GLIDER && WheelsOnGroundCount == 0)
            {
                Glide();
            }

            ((HotPlayer)Player).SetMotorSoundPitch(Mathf.Lerp(stats.MinSoundPitch, stats.MaxSoundPitch, m_PushFraction));
        }

        /// <summary>
        /// Called by a wheel when it lands on ground or leaves it (NONE).
        /// </summary>
        public void SetCurrentGround(Collider2D ground, HotTrackGround.ElementType element, bool isDriveWheel)
        {
            if (isDriveWheel)
            {
                m_DriveWheelGround = element;
            }
            if (element == HotTrackGround.ElementType.NONE)
            {
                SetWheelGrounded(isDriveWheel, false);
            }
        }

        /// <summary>
        /// Called by a wheel on every physics step it touches the ground.
        /// </summary>
        public void SetCurrentWheelGrounded(bool isDriveWheel)
        {
            SetWheelGrounded(isDriveWheel, true);
        }

        #endregion

        #region Private Methods

        private void Attach(Transform part, Transform point)
        {
            part.SetParent(transform);
            part.position = point.position;
            part.rotation = point.rotation;
        }

        private void AttachWheel(HotVehicleWheel wheel, Transform point, bool isDriveWheel)
        {
            Attach(wheel.transform, point);
            wheel.IsDriveWheels = isDriveWheel;
            wheel.HingeJoint.connectedBody = Body;
        }

        private void SetWheelGrounded(bool isDriveWheel, bool grounded)
        {
            if (isDriveWheel)
            {
                m_IsDriveWheelGrounded = grounded;
            }
            else
            {
                m_IsSupportWheelGrounded = grounded;
            }
        }

        /// <summary>
        /// Pushes along the frame's forward direction turned by the engine's push angle; a
        /// propeller lifts with part of its force. The engine also turns the frame.
        /// </summary>
        private void Push(HotVehicleEngine.EngineStats stats, float force, float fraction, ForceMode2D mode)
        {
            if (force <= 0f)
            {
                return;
            }
            Vector2 direction = Quaternion.Euler(0f, 0f, stats.PushForceAngle) * transform.right;
            if (m_Engine.Type == HotVehicleEngine.EngineType.PROPELLOR || m_Engine.Type == HotVehicleEngine.EngineType.HELICOPTER)
            {
                direction = Vector2.Lerp(direction, Vector2.up, HotRules.Instance.PropellorUpwardsForceFraction).normalized;
            }
            Body.AddForce(direction * force, mode);
            Body.AddTorque(stats.PushAnglularMomentum * fraction, mode);
        }

        /// <summary>
        /// Lift grows with the speed (to the rule's power) up to the maximum, and a correcting
        /// torque turns the frame back level.
        /// </summary>
        private void Glide()
        {
            HotRules rules = HotRules.Instance;
            float lift = Mathf.Min(Mathf.Pow(Body.velocity.magnitude, rules.GliderLiftVelocityPower) * rules.GliderLiftMultiplier, rules.GliderMaxLift);
            Body.AddForce(Vector2.up * lift);
            Body.AddTorque(-Mathf.DeltaAngle(0f, transform.eulerAngles.z) * rules.GliderCorrectionTorque);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.gameObject.layer != LayerMask.NameToLayer("GameplayGround"))
            {
                return;
            }
            if (m_HeadCollider != null && collision.otherCollider == m_HeadCollider)
            {
                IsHeadTouchingGround = true;
            }
            if (HitGroundEvent != null)
            {
                HitGroundEvent(collision);
            }
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("GameplayGround") && collision.otherCollider == m_HeadCollider)
            {
                IsHeadTouchingGround = false;
            }
        }

        #endregion
    }
}
