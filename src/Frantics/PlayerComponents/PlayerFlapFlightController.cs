/*
 * Drives a flying player's rigidbody from tilt input delivered as events. OnUpdateMovement stores
 * gyro messages meant for this player. Update turns the latest message into an input vector and
 * eases the body's rotation, and FixedUpdate adds lift, optional continuous thrust and input
 * forces while clamping velocity. Mass, drag and force values come from the scene's FlapRules and
 * are reapplied whenever those rules change. SetActive adds or removes the event listener, and
 * SetFrozen halts motion without touching the listener.
 */
using System;
using UnityEngine;

using GalvoNor;
using Frantics.Flap;

namespace Frantics.PlayerComponents
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(FlapPlayer))]
    public class PlayerFlapFlightController : BaseGameObject, IFlapSceneContextInjector
    {
        private FlapRules m_GameRules;
        private GyroAxisMessage m_CurrentMovement;
        public FlapSceneContext FlapSceneContext { get; set; }

        private bool b_Active;

        private bool Grounded
        {
            get
            {
                return m_Player.Grounded;
            }
        }

        private FlapPlayer m_Player;

        public bool InvertControls
        {
            get { return b_InvertControls; }
            set { b_InvertControls = value; }
        }

        private bool m_ContinuousBurstEnabled;
        private bool m_IsFrozen;
        private bool b_InvertControls;

        /// <summary>
        /// Inject must run before FlapSceneContext is read; the rules are applied once right away
        /// as well as on each later OnChanged.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            m_Player = GetComponent<FlapPlayer>();

            m_GameRules = FlapSceneContext.FlapRules;
            m_GameRules.OnChanged += OnGameRulesChanged;

            OnGameRulesChanged();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The event listener exists only while active, so it is removed only then.
            if (b_Active)
            {
                b_Active = false;
                KNEvents.Instance.RemoveListener<FlapGyroAxisMessageEvent>(OnUpdateMovement);
            }
            if (m_GameRules)
            {
                m_GameRules.OnChanged -= OnGameRulesChanged;
            }
        }

        private void OnGameRulesChanged()
        {
            // apply mass & drag changes right away
            cachedRigidbody.mass = m_GameRules.PlayerMass;
            cachedRigidbody.drag = m_GameRules.PlayerDrag;
        }

        public void SetActive(bool active)
        {
            if (b_Active == active)
            {
                return;
            }

            b_Active = active;

            if (b_Active)
            {
                KNEvents.Instance.AddListener<FlapGyroAxisMessageEvent>(OnUpdateMovement);
            }
            else
            {
                StopAllMovement();
                KNEvents.Instance.RemoveListener<FlapGyroAxisMessageEvent>(OnUpdateMovement);
            }
        }

        /// <summary>
        /// Events for other players are dropped; a message is stored only while active, and the
        /// stored one stays in use until a newer one arrives.
        /// </summary>
        public void OnUpdateMovement(FlapGyroAxisMessageEvent e)
        {
            if (e.PlayerGuid != m_Player.Guid)
            {
                return;
            }

            GyroAxisMessage message = e.Message;
            if (!b_Active)
            {
                return;
            }

            m_CurrentMovement = message;
        }

        /// <summary>
        /// A one-off impulse along the body's current up direction, which tilts with the roll set
        /// in Update.
        /// </summary>
        public void Burst()
        {
            if (!b_Active || m_IsFrozen)
            {
                return;
            }

            cachedRigidbody.AddForce(transform.up * m_GameRules.PlayerBurstForce, ForceMode.Impulse);
        }

        /// <summary>
        /// Thrust is added in every FixedUpdate while enabled, except when FixedUpdate returns
        /// early for an inactive or frozen player.
        /// </summary>
        public void SetContinuousBurstEnabled(bool enabled)
        {
            m_ContinuousBurstEnabled = enabled;
        }

        private Vector3 m_Input;

        void Update()
        {
            if (!b_Active || m_CurrentMovement == null || m_IsFrozen)
            {
                return;
            }

            // No steering happens without a main camera, although the camera itself is not used.
            if (Camera.main == null)
            {
                return;
            }

            // input
            m_Input = Vector3.zero;

            // Only the X reading is used; lift comes from how little the device is tilted
            // sideways. Example: X 0.3 gives currentZAxis 0.7, and X -1 gives 0.
            float currentZAxis = 0;
            float currentXAxis = 0;
            currentZAxis = 1.0F - Mathf.Abs(m_CurrentMovement.GetCalculatedX());
            currentXAxis = m_CurrentMovement.GetCalculatedX();

            // flip horizontal axis if should invert controls
            if (b_InvertControls)
            {
                currentXAxis *= -1;
            }

            // convert to generic values
            Vector3 forward = Vector3.forward;
            // Right is world -X, so positive tilt pushes toward negative X unless InvertControls
            // flips it.
            Vector3 right = (Vector3.right * -1);
            Vector3 up = Vector3.up;

            // On the ground only the sideways part counts; in the air the upward part is added.
            // Example airborne with X 0.3: m_Input becomes (-0.3, 0.7, 0).
            if (Grounded)
            {
                m_Input = (right * currentXAxis);
            }
            else
            {
                m_Input = (up * currentZAxis) + (right * currentXAxis);
            }

            // we don't need this, so stomp the component
            m_Input.z = 0;

            if (m_Input != Vector3.zero)
            {
                if (Grounded)
                {
                    // Grounded, the body turns to face along plus or minus X, eased by
                    // PlayerRotationLerp times deltaTime each frame.
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(m_Input.normalized, Vector3.up), m_GameRules.PlayerRotationLerp * Time.deltaTime);
                }
                else
                {
                    Vector3 normalizedInput = m_Input.normalized;
                    // The tilt away from vertical, capped at PlayerMaxRotationAngle and signed by
                    // the input's side, becomes a roll around world Z. Example: (-0.3, 0.7) gives
                    // about 23 degrees, kept positive because x is negative.
                    float angle = Vector3.Angle(Vector3.up, normalizedInput);
                    angle = Mathf.Min(angle, m_GameRules.PlayerMaxRotationAngle);

                    if (normalizedInput.x > 0)
                    {
                        angle *= -1;
                    }

                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.AngleAxis(angle, forward), m_GameRules.PlayerRotationLerp * Time.deltaTime);

                }
            }
        }

        /// <summary>
        /// Uses the m_Input last computed in Update, so a new message reaches physics only after a
        /// rendered frame.
        /// </summary>
        void FixedUpdate()
        {
            if (!b_Active || m_CurrentMovement == null || m_IsFrozen)
            {
                return;
            }

            if (Camera.main == null)
            {
                return;
            }

            Vector3 clampedFinalVelocity = cachedRigidbody.velocity;

            // anti gravity (gently keeps falling objects up during flight)
            cachedRigidbody.AddForce(Vector3.up * m_GameRules.PlayerAntiGravity * Time.fixedDeltaTime);

            // burst
            if (m_ContinuousBurstEnabled)
            {
                cachedRigidbody.AddForce(m_Player.cachedTransform.up * m_GameRules.PlayerContinuousBurstForce * Time.fixedDeltaTime);
            }

            // clamp to max velocty
            Vector3 maxVelocity = m_GameRules.PlayerMaxVelocity;
            // Each component is clamped on its own, so diagonal speed can exceed a single limit,
            // and the input force added afterwards can push past the limit by one step's worth.
            clampedFinalVelocity = new Vector3(Mathf.Clamp(clampedFinalVelocity.x, -maxVelocity.x, maxVelocity.x),
                Mathf.Clamp(clampedFinalVelocity.y, -maxVelocity.y, maxVelocity.y),
                Mathf.Clamp(clampedFinalVelocity.z, -maxVelocity.z, maxVelocity.z));


            // input forces
            if (Grounded)
            {
                // Example: PlayerWalkingForce 10, fixedDeltaTime 0.02 and an m_Input x of -0.5 add
                // -0.1 to velocity x each step.
                clampedFinalVelocity += (m_Input * m_GameRules.PlayerWalkingForce * Time.fixedDeltaTime);
            }
            else
            {
                // In the air the vertical part is dropped, so steering only adds X velocity;
                // height comes from anti-gravity and bursts.
                Vector3 horizontal = m_Input;
                horizontal.y = 0;
                clampedFinalVelocity += (horizontal * m_GameRules.PlayerHorizontalFlyingForce * Time.fixedDeltaTime);
            }

            cachedRigidbody.velocity = clampedFinalVelocity;
        }

        private void StopAllMovement()
        {
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Velocities are zeroed on both freezing and unfreezing; while frozen, Update, FixedUpdate
        /// and Burst do nothing.
        /// </summary>
        public void SetFrozen(bool frozen)
        {
            StopAllMovement();
            m_IsFrozen = frozen;
        }
    }
}
