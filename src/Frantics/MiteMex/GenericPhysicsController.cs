/*
 * Applies jump, dash and thrown forces to one player's Rigidbody in response to events on the
 * KNEvents bus. Handlers act only on events with a matching player ID, or, for throws, a matching
 * target object. Awake fills in the Rigidbody and Collider if they are unassigned and subscribes
 * the handlers; OnDestroy unsubscribes them. FixedUpdate advances the jump cooldown, dash cooldown
 * and dash duration timers, and when the duration runs out DashBreak slows the body. Each action
 * raises start or end events for other listeners and can spawn an effect prefab that is destroyed
 * after a set time.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.MiteMex
{
    public class GenericPhysicsController : MonoBehaviour

    {
        [SerializeField]
        private int m_PlayerID;

        public int PlayerID { get { return m_PlayerID; } set { m_PlayerID = value; } }

        [SerializeField]
        private Rigidbody m_Rigidbody;

        public Rigidbody PhysicsRigidbody { get { return m_Rigidbody; } set { m_Rigidbody = value; } }
        [SerializeField]
        private Collider m_Collider;
        public Collider PhysicsCollider { get { return m_Collider; } set { m_Collider = value; } }

        #region Dash

        [Header("Dash")]
        [SerializeField]
        private bool m_CanDashForward;

        [SerializeField]
        private float m_DashForceF = 5f;

        [SerializeField]
        private float m_DashCooldownTime = 0.5f;

        /// <summary>
        /// Seconds since the last dash, measured in fixed steps and compared against
        /// m_DashCooldownTime.
        /// </summary>
        private float m_DashCooldownTimer;

        /// <summary>
        /// Starts true, so the cooldown also runs from load. With the default of 0.5 s, the first
        /// dash is accepted only after half a second of fixed updates.
        /// </summary>
        private bool m_DashCooldownActive = true;
        public bool DashCooldownActive { get { return m_DashCooldownActive; } set { m_DashCooldownActive = value; } } 

        /// <summary>
        /// When false, DashBreak does nothing, so a dash is never slowed and DashForwardEnd is
        /// never raised.
        /// </summary>
        [SerializeField]
        private bool m_DashDuration = true;

        [SerializeField]
        private float m_DashDurationTime = 0.7f;

        public float DashDurationTime { get { return m_DashDurationTime; } set { m_DashDurationTime = value; } }
        private float m_DashDurationTimer;

        private bool m_DashDurationActive;
        public bool DashDurationActive { get { return m_DashDurationActive; } set { m_DashDurationActive = value; } }

        [SerializeField]
        private bool m_DashStopOnCollision;
        public bool DashStopOnCollision { get { return m_DashStopOnCollision; } set { m_DashStopOnCollision = value; } }

        /// <summary>
        /// Fraction of the current velocity removed when a dash ends. At 0.7, a velocity of
        /// (10,0,0) gets a change of (-7,0,0) and becomes (3,0,0). At 1 the body stops, and values
        /// above 1 reverse its direction.
        /// </summary>
        [Range(0.01f, 2f)]
        [SerializeField]
        private float m_DashBreakPower = 0.7f;

        [SerializeField]
        [Header("Dash Effects")]
        private GameObject m_DashStartEffect;

        [SerializeField]
        private float m_DashEffectTime = 1.1f;

        [SerializeField]
        private Vector3 m_DashEffectOffset = Vector3.zero;

        #endregion Dash

        #region Jump

        [Header("Jump")]
        [SerializeField]
        private bool m_CanJump;
        
        public bool CanJump { get { return m_CanJump; } set { m_CanJump = value; } }

        [SerializeField]
        private bool m_StayGroundedAfterLand;
        public bool StayGroundedAfterLand { get { return m_StayGroundedAfterLand; } set { m_StayGroundedAfterLand = value; } }

        [SerializeField]
        private bool m_OnlyJumpIfGrounded;
        public bool OnlyJumpIfGrounded { get { return m_OnlyJumpIfGrounded; } set { m_OnlyJumpIfGrounded = value; } }

        [SerializeField]
        private int m_JumpsBeforeCooldown = 1;
        public int JumpsBeforeCooldown { get { return m_JumpsBeforeCooldown; } set { m_JumpsBeforeCooldown = value; } }

        /// <summary>
        /// Jumps since the last cooldown started. OnJump resets it to 0 when the cooldown begins.
        /// </summary>
        private int m_JumpsCount;

        [SerializeField]
        private float m_JumpForce = 5f;
        public float JumpForce { get { return m_JumpForce; } set { m_JumpForce = value; } }

        [SerializeField]
        private float m_JumpCooldownTime = 0.5f;

        public float JumpCooldownTime { get { return m_JumpCooldownTime; } set { m_JumpCooldownTime = value; } }

        private float m_JumpCooldownTimer;

        /// <summary>
        /// Blocks only mid-air jumps. OnJump still lets a grounded jump through during the
        /// cooldown.
        /// </summary>
        private bool b_JumpCooldownActive;

        public bool JumpCooldownActive { get { return b_JumpCooldownActive; } set { b_JumpCooldownActive = value; } }

        /// <summary>
        /// Set true by jumps and throws. In the code shown it is cleared only by an InterruptJump
        /// event.
        /// </summary>
        private bool b_InAir;
        public bool InAir { get { return b_InAir; } set { b_InAir = value; } }

        [Header("Jump Effects")]
        [SerializeField]
        private GameObject m_JumpStartEffect;

        [SerializeField]
        private float m_JumpEffectTime = 1.1f;

        [SerializeField]
        private Vector3 m_JumpEffectOffset = Vector3.zero;
        #endregion Jump

        #region SelfThrow

        [Header("SelfThrow")]
        [SerializeField]
        private bool m_CanBeThrown;

        [SerializeField]
        private float m_ThrowForce = 5f;

        [Header("Throw Effects")]
        [SerializeField]
        private GameObject m_ThrowStartEffect;

        [SerializeField]
        private float m_ThrowEffectTime = 1.1f;

        [SerializeField]
        private Vector3 m_ThrowEffectOffset = Vector3.zero;
        #endregion SelfThrow

        private void Awake()
        {
            // References set in the inspector are kept. Only missing ones are looked up, and
            // GetComponent searches this object only.
            if (m_Rigidbody == null)
            {
                PhysicsRigidbody = gameObject.GetComponent<Rigidbody>();
            }
            if (m_Collider == null)
            {
                PhysicsCollider = gameObject.GetComponent<Collider>();
            }

            // Subscribing in Awake means the handlers receive events before Start. OnDestroy
            // removes exactly these four handlers.
            KNEvents.Instance.AddListener<JumpEvents.CallJump>(OnJump);
            KNEvents.Instance.AddListener<JumpEvents.CallThrow>(OnThrow);
            KNEvents.Instance.AddListener<JumpEvents.DashForward>(OnDash);
            KNEvents.Instance.AddListener<JumpEvents.InterruptJump>(OnInterruptJump);
        }

        private void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<JumpEvents.CallJump>(OnJump);
            KNEvents.Instance.RemoveListener<JumpEvents.CallThrow>(OnThrow);
            KNEvents.Instance.RemoveListener<JumpEvents.DashForward>(OnDash);
            KNEvents.Instance.RemoveListener<JumpEvents.InterruptJump>(OnInterruptJump);
        }

        void Update()
        {
            //start jumping, this is only for testing purposes. should be called from the controller!

            if (Input.GetKeyDown(KeyCode.Space))
            {
                JumpEvents.CallJump jumpEvent = new JumpEvents.CallJump();
                jumpEvent.m_PlayerID = PlayerID;
                KNEvents.Instance.Raise(jumpEvent);
            }

            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                JumpEvents.DashForward dashForward = new JumpEvents.DashForward();
                dashForward.m_PlayerID = PlayerID;
                KNEvents.Instance.Raise(dashForward);
            }
        }

        void FixedUpdate()
        {

            if (b_JumpCooldownActive == true)
            {
                // With a 0.5 s cooldown and a 0.02 s fixed step, the cooldown clears after 25
                // steps.
                m_JumpCooldownTimer += Time.fixedDeltaTime;

                if (m_JumpCooldownTimer >= m_JumpCooldownTime)
                {
                    b_JumpCooldownActive = false;
                }
            }

            if (DashCooldownActive == true)
            {
                m_DashCooldownTimer += Time.fixedDeltaTime;
                if (m_DashCooldownTimer >= m_DashCooldownTime)
                {
                    DashCooldownActive = false;
                }
            }

            // The duration timer moves while a dash is active, and a new dash
            // resets both timers together.
            if (DashDurationActive == true)
            {
                m_DashDurationTimer += Time.fixedDeltaTime;
            }

            // This check runs every step, even after a dash has ended. The timer then stays above
            // the limit, but DashBreak returns early because DashDurationActive is already false.
            if (m_DashDurationTimer >= DashDurationTime)
            {
                DashBreak();
            }
        }

        /// <summary>
        /// ContextMenu lets this be run from the component's inspector menu, for example to test a
        /// jump without input.
        /// </summary>
        [ContextMenu("callJump")]
        private void callJump()
        {
            JumpEvents.CallJump jumpEvent = new JumpEvents.CallJump();
            jumpEvent.m_PlayerID = m_PlayerID;
            KNEvents.Instance.Raise(jumpEvent);
        }

        void OnInterruptJump(JumpEvents.InterruptJump e)
        {
            if (e.m_PlayerID != m_PlayerID)
            {
                return;
            }
            // Clearing the air state means the next jump gets the grounded multiplier and is no
            // longer blocked by OnlyJumpIfGrounded or the cooldown.
            InAir = false;


            JumpEvents.JumpEnd jumpEnd = new JumpEvents.JumpEnd();
            jumpEnd.m_PlayerID = m_PlayerID;
            KNEvents.Instance.Raise(jumpEnd);
        }

        void OnJump(JumpEvents.CallJump e)
        {
            if (e.m_PlayerID != m_PlayerID)
            {
                return;
            }

            if (m_CanJump)
            {
                if (OnlyJumpIfGrounded && InAir)
                {
                    return;
                }

                // The cooldown blocks a jump only while in the air, so a grounded jump is always
                // allowed here.
                if (JumpCooldownActive && InAir)
                {
                    return;
                }

                //unityEvents actions, like play audio, animate and play vfx
                JumpEvents.JumpStart jumpStart = new JumpEvents.JumpStart();
                jumpStart.m_PlayerID = m_PlayerID;
                KNEvents.Instance.Raise(jumpStart);

                // VelocityChange ignores mass. With JumpForce 5, a grounded jump adds 5.75 upward
                // and an air jump adds 5.
                m_Rigidbody.AddForce(Vector3.up * JumpForce * (b_InAir ? 1f : 1.15f), ForceMode.VelocityChange);

                if (m_JumpStartEffect != null)
                {
                    GameObject instance = Instantiate(m_JumpStartEffect);
                    instance.transform.position = gameObject.transform.position + m_JumpEffectOffset;
                    Destroy(instance, m_JumpEffectTime);
                }

                InAir = true;

                m_JumpsCount++;

                // With JumpsBeforeCooldown 2, the first jump leaves the count at 1 and the second
                // reaches 2, which starts the cooldown and resets the count. With the default of
                // 1, every jump starts the cooldown.
                if(m_JumpsCount >= m_JumpsBeforeCooldown)
                {
                    b_JumpCooldownActive = true;
                    m_JumpCooldownTimer = 0;
                    m_JumpsCount = 0;
                }

            }
        }

        void OnThrow(JumpEvents.CallThrow e)
        {
            // Throws are matched by the target GameObject reference, not by player ID.
            if (e.objectToThrow != gameObject)
            {
                return;
            }

            if (m_CanBeThrown)
            {
                //we shoud send a opThrowStart event before the force is added if we want the animation to play nice
                JumpEvents.ThrowStart throwStart = new JumpEvents.ThrowStart();
                throwStart.objectToThrow = gameObject;
                KNEvents.Instance.Raise(throwStart);

                // Direction, magnitude and force mode all come from the event, so the caller
                // decides how the push is applied.
                m_Rigidbody.AddForce(e.direction * e.magnitude, e.forceMode);

                if (m_ThrowStartEffect != null)
                {
                    GameObject instance = Instantiate(m_ThrowStartEffect);
                    instance.transform.position = gameObject.transform.position + m_ThrowEffectOffset;
                    Destroy(instance, m_ThrowEffectTime);
                }

                // After a throw, later jumps are treated as air jumps until an InterruptJump
                // arrives.
                InAir = true;

            }
        }


        [ContextMenu("callDash")]
        private void callDash()
        {
            JumpEvents.DashForward e = new JumpEvents.DashForward(); ;
            e.m_PlayerID = m_PlayerID;
            KNEvents.Instance.Raise(e);
        }

        void OnDash(JumpEvents.DashForward e)
        {
            if (e.m_PlayerID != m_PlayerID)
            {
                return;
            }

            if (m_CanDashForward)
            {
                // Unlike jumps, the dash cooldown applies whether or not the body is in the air.
                if (DashCooldownActive)
                    return;

                // Pushes along the object's current facing. VelocityChange makes the push
                // independent of mass.
                m_Rigidbody.AddForce(this.transform.forward * m_DashForceF, ForceMode.VelocityChange);
                JumpEvents.DashForwardStart dashForwardStart = new JumpEvents.DashForwardStart();
                dashForwardStart.m_PlayerID = m_PlayerID;
                KNEvents.Instance.Raise(dashForwardStart);

                if (m_DashStartEffect != null)
                {
                    GameObject instance = Instantiate(m_DashStartEffect);
                    instance.transform.position = gameObject.transform.position + m_DashEffectOffset;
                    Destroy(instance, m_DashEffectTime);
                }

                // Resetting both timers here makes FixedUpdate measure both the cooldown and the
                // dash duration from this dash.
                DashCooldownActive = true;
                m_DashCooldownTimer = 0;
                m_DashDurationTimer = 0;
                DashDurationActive = true;
            }
        }

        public void DashBreak()
        {
            // Runs at most once per dash, because DashDurationActive is cleared here and set again
            // only by OnDash.
            if (DashDurationActive && m_DashDuration)
            {
                //reduce the velocity after a given time
                m_Rigidbody.AddForce(-m_Rigidbody.velocity * m_DashBreakPower, ForceMode.VelocityChange);
                DashDurationActive = false;

                JumpEvents.DashForwardEnd dashForwardEnd = new JumpEvents.DashForwardEnd();
                dashForwardEnd.m_PlayerID = m_PlayerID;
                KNEvents.Instance.Raise(dashForwardEnd);
            }
        }

        public void SetMass(float mass)
        {
            m_Rigidbody.mass = mass;
        }

        public void SetRigidBodyConstraints(RigidbodyConstraints constraints)
        {
            m_Rigidbody.constraints = constraints;
        }

        public float GetSpeed()
        {
            // The magnitude includes vertical velocity, so falling counts as speed.
            return m_Rigidbody.velocity.magnitude;
        }

        /// <summary>
        /// Clears motion only. The jump, dash and air-state flags and timers are left unchanged.
        /// </summary>
        public void ZeroAllVelocity()
        {
            m_Rigidbody.velocity = Vector3.zero;
            m_Rigidbody.angularVelocity = Vector3.zero;
        }
    }
}
