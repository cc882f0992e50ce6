/*
 * Moves a player's rigidbody from gyro axis input on each physics step. Axis messages arrive
 * through the player manager's per-player listener or through SetMovement and are stored in
 * m_CurrentMovement. FixedUpdate shapes the X/Y values (two-axis lock or partitioning,
 * normalization, a scale curve) and maps them onto the camera's, a reference object's or the
 * player's own axes. It then rotates the character and applies friction, acceleration and speed
 * limits to the velocity. Inspector flags choose among these stages, and SetActive(true) is needed
 * first since FixedUpdate does nothing while inactive.
 */
using System;
using LansaRex;
using UnityEngine;

namespace Frantics.PlayerComponents
{
    [RequireComponent(typeof(ServerPlayer))]
    public partial class PlayerMovementController : GalvoNor.BaseGameObject
    {
        #region Variables
        /// <summary>
        /// Starts as an empty message rather than null, so FixedUpdate can run as soon as the
        /// controller is active, before any input arrives.
        /// </summary>
        private GyroAxisMessage m_CurrentMovement = new GyroAxisMessage();

        /// <summary>
        /// Scratch velocity rebuilt from the rigidbody every step.
        /// </summary>
        private Vector3 m_Velocity;

        [SerializeField]
        private float m_Acceleration = 5.0F;

        [SerializeField]
        private bool b_ConstantAcceleration;

        [SerializeField]
        private float m_Friction = 0.5F;

        [SerializeField]
        private float m_SpeedCoefficient = 1.0F;

        [SerializeField]
        private bool m_UseCameraAsReference = true;

        [SerializeField]
        private bool b_LockMovementOnYPlane = true;

        [SerializeField]
        private GameObject m_Reference;

        [SerializeField]
        private bool m_UseMaxVelocity;

        [SerializeField]
        private Vector3 m_MaxVelocity = Vector3.zero;

        [SerializeField]
        private bool m_UseMaxSpeed;

        [SerializeField]
        private float m_MaxSpeed = 10.0F;

        [SerializeField]
        private bool m_UseRunMaxSpeed;

        [SerializeField]
        private float m_RunInputThreshold = 0.8F;

        [SerializeField]
        private float m_RunMaxSpeed = 10.0F;

        [SerializeField]
        private bool m_UseMaxVelocityForInput;

        [SerializeField]
        private Vector3 m_MaxVelocityForInput = Vector3.zero;

        [SerializeField]
        private bool m_Accelerate = true;

        [SerializeField]
        private bool m_FreezeHorizonatalMove = false;

        [SerializeField]
        private bool m_FreezeVerticalMove = false;

        [SerializeField]
        private bool b_RotateTowardsAccelDirection = true;

        [SerializeField]
        private bool b_RotateTowardsGivenVector = false;
        /// <summary>
        /// Target rotation for B_RotateTowardsGivenVector, set through
        /// ChangeRotationGivenQuaternion.
        /// </summary>
        private Quaternion m_GivenQuaternion = Quaternion.identity;

        [SerializeField]
        private float m_CharacterRotationLerp = 10.0F;

        [SerializeField]
        private bool b_FrictionOnly = false;

        private bool b_InvertControls;

        [Header("Normalization")]
        [Tooltip("If enabled, the input vector will always be normalized.")]
        [SerializeField]
        private bool b_NormalizeInput = false;

        [Tooltip("If enabled, the rigidbody's velocity will be set directly to the input vector multiplied by the speed coefficient.")]
        [SerializeField]
        [Header("Direct Input")]
        private bool b_SetVelocityToInput = false;

        [Tooltip("If enabled, the magnitude of the input vector will be used when setting the rigidbody's velocity.")]
        [SerializeField]
        private bool b_ScaleVelocityToInputMagnitude = false;

        [Tooltip("Curve describing the multiplier of input, based on the input's magnitude. By default the curve is flat, at y = 1, which means input wont be manipulated. Use the curve to make smooth dead zones, when needed.")]
        [SerializeField]
        private AnimationCurve m_InputScaleCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));

        [Tooltip("If enabled, it's not possible to move diagonally, but only up/down and left/right. This will override the use of axis partitioning.")]
        [SerializeField]
        [Header("2-axis movement")]
        private bool b_UseTwoAxisMovement = false;
        #endregion

        #region Properties
        public GyroAxisMessage CurrentMovement
        {
            get { return m_CurrentMovement; }
        }

        public float SpeedCoefficient
        {
            get { return m_SpeedCoefficient; }
            set { m_SpeedCoefficient = value; }
        }

        public bool InvertControls
        {
            get { return b_InvertControls; }
            set { b_InvertControls = value; }
        }

        public float Acceleration
        {
            get { return m_Acceleration; }
            set { m_Acceleration = value; }
        }

        public float Friction
        {
            get { return m_Friction; }
            set { m_Friction = value; }
        }

        public bool FrictionOnly
        {
            get { return b_FrictionOnly; }
            set { b_FrictionOnly = value; }
        }

        public bool ConstantAcceleration
        {
            get { return b_ConstantAcceleration; }
            set { b_ConstantAcceleration = value; }
        }

        public Vector3 MaxVelocity
        {
            get { return m_MaxVelocity; }
            set { m_MaxVelocity = value; }
        }

        public float MaxSpeed
        {
            get { return m_MaxSpeed; }
            set { m_MaxSpeed = value; }
        }

        public float RunMaxSpeed
        {
            get { return m_RunMaxSpeed; }
            set { m_RunMaxSpeed = value; }
        }

        public Vector3 MaxVelocityForInput
        {
            get { return m_MaxVelocityForInput; }
            set { m_MaxVelocityForInput = value; }
        }

        public bool UseMaxVelocity
        {
            get { return m_UseMaxVelocity; }
            set { m_UseMaxVelocity = value; }
        }

        public bool UseMaxSpeed
        {
            get { return m_UseMaxSpeed; }
            set { m_UseMaxSpeed = value; }
        }

        public bool UseRunMaxSpeed
        {
            get { return m_UseRunMaxSpeed; }
            set { m_UseRunMaxSpeed = value; }
        }

        public float RunInputThreshold
        {
            get { return m_RunInputThreshold; }
            set { m_RunInputThreshold = value; }
        }

        public bool UseMaxVelocityForInput
        {
            get { return m_UseMaxVelocityForInput; }
            set { m_UseMaxVelocityForInput = value; }
        }

        public bool Active { get { return b_Active; } }

        public GameObject Reference
        {
            get { return m_Reference; }
            set { m_Reference = value; }
        }

        private bool Accelerate
        {
            get { return m_Accelerate; }
            set { m_Accelerate = value; }
        }

        public float CharacterRotationLerp
        {
            get { return m_CharacterRotationLerp; }
            set { m_CharacterRotationLerp = value; }
        }

        public bool B_RotateTowardsAccelDirection { get { return b_RotateTowardsAccelDirection; } set { b_RotateTowardsAccelDirection = value; } }

        public bool B_RotateTowardsGivenVector { get { return b_RotateTowardsGivenVector; } set { b_RotateTowardsGivenVector = value; } }

        public bool B_NormalizeInput { get { return b_NormalizeInput; } set { b_NormalizeInput = value; } }
        #endregion

        private bool b_Active;

        /// <summary>
        /// Raw X/Y after axis freezing but before any shaping; z is always 0.
        /// </summary>
        public Vector3 LastInputDirection { get; private set; }

        private ServerPlayer m_Player;

        public bool IsDeviceUpsideDown { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            m_Player = GetComponent<ServerPlayer>();
        }

        /// <summary>
        /// Has no early return on unchanged state: activation always removes and re-adds the axis
        /// handler and re-enables the listener flag, and deactivation always zeroes velocities.
        /// </summary>
        public void SetActive(bool active)
        {
            b_Active = active;
            if (b_Active)
            {
                b_ListenerActive = true;
                m_Player.SceneContext.PlayerManager.RemoveListenerForAxis(m_Player.Guid, OnUpdateMovement);
                m_Player.SceneContext.PlayerManager.AddListenerForAxis(m_Player.Guid, OnUpdateMovement);
            }
            else
            {
                StopAllMovement();
                b_ListenerActive = false;
                m_Player.SceneContext.PlayerManager.RemoveListenerForAxis(m_Player.Guid, OnUpdateMovement);
            }
        }

        private bool b_ListenerActive;

        /// <summary>
        /// Pausing the listener keeps FixedUpdate running on the last stored message, so the
        /// character keeps moving with it.
        /// </summary>
        public void SetListenerActive(bool active)
        {
            b_ListenerActive = active;
        }

        private void OnUpdateMovement(GyroAxisMessage movement)
        {
            if (!b_ListenerActive || !b_Active)
            {
                return;
            }

            m_CurrentMovement = movement;
        }

        /// <summary>
        /// Bypasses both the active and listener gates.
        /// </summary>
        public void SetMovement(GyroAxisMessage movement)
        {
            m_CurrentMovement = movement;
        }

        public void SetRotateTowardsAccelDir(bool enabled)
        {
            B_RotateTowardsAccelDirection = enabled;
        }

        public void SetRotateTowardsGivenVector(bool enabled)
        {
            B_RotateTowardsGivenVector = enabled;
        }

        void FixedUpdate()
        {
            // A null message, passed through SetMovement or the listener, stops all processing,
            // friction included.
            if (!b_Active || m_CurrentMovement == null)
            {
                return;
            }

            // Movement stops without a main camera even when the camera is not the reference.
            if (Camera.main == null)
            {
                return;
            }

            // input control
            Vector2 inputVectorSetToInput = new Vector2();
            Vector3 calculatedDirection = Vector3.zero;
            Vector3 calculatedDirectionSetToInput = Vector3.zero;

            IsDeviceUpsideDown = m_CurrentMovement.isDeviceUpsideDown;

            if (!b_FrictionOnly)
            {
                // Frozen axes are zeroed before the magnitude and LastInputDirection are taken.
                float yAxis = m_FreezeVerticalMove ? 0 : m_CurrentMovement.GetCalculatedY();
                float xAxis = m_FreezeHorizonatalMove ? 0 : m_CurrentMovement.GetCalculatedX();
                // Raw magnitude, fed to the input scale curve later.
                float originalControllerAmount = new Vector2(xAxis, yAxis).magnitude;

                LastInputDirection = new Vector2(xAxis, yAxis);

                if (b_UseTwoAxisMovement)
                {
                    float absVertical = Mathf.Abs(yAxis);
                    float absHorizontal = Mathf.Abs(xAxis);
                    // The larger axis wins and the other is zeroed; equal magnitudes go to the
                    // horizontal branch. Example: (0.4, 0.6) becomes (0, 0.6), or (0, 0) if 0.6 is
                    // below m_TwoAxisDeadzone.y.
                    if (absVertical > absHorizontal)
                    {
                        xAxis = 0;

                        if (absVertical < m_TwoAxisDeadzone.y)
                        {
                            yAxis = 0;
                        }
                    }
                    else
                    {
                        yAxis = 0;

                        if (absHorizontal < m_TwoAxisDeadzone.x)
                        {
                            xAxis = 0;
                        }
                    }
                }
                else
                {
                    // Use axis partitions for X axis.
                    #region Axis partitioning for X
                    if (m_GyroAxisPartitions.x > 0)
                    {
                        // Multiply by partition amount to allow for example 3*0.333=1.
                        // In that case (only values -1, 0 and 1 are possible), the character
                        // will have 3 spaces to go to: left (-1), middle (0) or right (1).
                        xAxis *= m_GyroAxisPartitions.x;

                        float abs = Mathf.Abs(xAxis);
                        // Below one step, a non-negative deadzone snaps the value to zero or one
                        // full step; a negative deadzone always rounds. Example with 3 partitions
                        // and deadzone 0.5: input 0.25 becomes 0.75, snaps to 1 and ends as 1/3,
                        // while 0.6 becomes 1.8, rounds to 2 and ends as 2/3.
                        if (abs < 1 && m_PartitioningDeadzone.x >= 0)
                        {
                            if (abs < m_PartitioningDeadzone.x)
                            {
                                abs = 0;
                            }
                            else
                            {
                                abs = 1;
                            }
                            xAxis = abs * Mathf.Sign(xAxis);
                        }
                        else
                        {
                            // Round so that axis are possible to set in arbitrary partitioning.
                            xAxis = Mathf.Round(xAxis);
                        }

                        // Divide by the same partition amount, to make sure full axis input is allowed.
                        xAxis /= m_GyroAxisPartitions.x;
                    }
                    #endregion

                    #region Axis partitioning for Y
                    // Use axis partitions for Y axis.
                    if (m_GyroAxisPartitions.y > 0)
                    {
                        // Multiply by partition amount to allow for example 3*0.333=1.
                        // In that case (only values -1, 0 and 1 are possible), the character
                        // will have 3 spaces to go to: left (-1), middle (0) or right (1).
                        yAxis *= m_GyroAxisPartitions.y;

                        float abs = Mathf.Abs(yAxis);
                        // Same snapping as X, using the Y partition count and deadzone.
                        if (abs < 1 && m_PartitioningDeadzone.y >= 0)
                        {
                            if (abs < m_PartitioningDeadzone.y)
                            {
                                abs = 0;
                            }
                            else
                            {
                                abs = 1;
                            }
                            yAxis = abs * Mathf.Sign(yAxis);
                        }
                        else
                        {
                            // Round so that axis are possible to set in arbitrary partitioning.
                            yAxis = Mathf.Round(yAxis);
                        }

                        // Divide by the same partition amount, to make sure full axis input is allowed.
                        yAxis /= m_GyroAxisPartitions.y;
                    }
                    #endregion
                }

                // Normalize input once it leaves the deadzone.
                if (b_NormalizeInput)
                {
                    Vector2 normalizedInput;
                    // Leaving the deadzone on either axis gives a unit vector, so even a slight
                    // tilt moves at full strength; otherwise input becomes zero.
                    if (Mathf.Abs(xAxis) > m_DeadzoneWhenNormalized.x || Mathf.Abs(yAxis) > m_DeadzoneWhenNormalized.y)
                    {
                        normalizedInput = new Vector2(xAxis, yAxis);
                        normalizedInput.Normalize();
                    }
                    else
                    {
                        normalizedInput = Vector2.zero;
                    }

                    xAxis = normalizedInput.x;
                    yAxis = normalizedInput.y;
                }


                // Curve input.
                Vector2 input = new Vector2(xAxis, yAxis);

                // Scale by input magnitude, if 'b_ScaleVelocityToInputMagnitude' is true.
                if (b_ScaleVelocityToInputMagnitude)
                {
                    // Keeps the input and multiplies it by the curve at the raw
                    // magnitude; zero input stays zero.
                    input = input * m_InputScaleCurve.Evaluate(originalControllerAmount);
                }

                // Normalize, if called for. Two cases: last input was pressed fully up or right,
                // meaning the scale will be more than 1 on any axis. Scale value to 1.
                // Other case: v.x=1 and v.y=0.5, meaning x is unnecessarily large. Normalize.
                if (input.sqrMagnitude > 1)
                {
                    // Example: (1, 0.5) has sqrMagnitude 1.25 and becomes about (0.894, 0.447).
                    // This curved, limited input feeds only the direct-velocity vector, whose y
                    // keeps the current vertical velocity; calculatedDirection uses xAxis and
                    // yAxis instead.
                    input.Normalize();
                }

                // Create the vector used when 'b_SetVelocityToInput' is true.
                calculatedDirectionSetToInput = new Vector3(input.x * Time.fixedDeltaTime * m_SpeedCoefficient,
                cachedRigidbody.velocity.y,
                input.y * Time.fixedDeltaTime * m_SpeedCoefficient);

                // Create the vector the character should move in.
                Vector3 forward = Vector3.zero;
                // Forward and right come from the same source: the main camera, else Reference,
                // else this object.
                if (m_UseCameraAsReference)
                {
                    forward = Camera.main.transform.forward;
                }
                else
                {
                    if (Reference != null)
                    {
                        forward = Reference.transform.forward;
                    }
                    else
                    {
                        forward = cachedTransform.forward;
                    }
                }

                if (b_LockMovementOnYPlane)
                {
                    // When a camera looks straight down, the flattened forward is zero after
                    // Normalize, so vertical input then adds nothing.
                    forward.y = 0;
                }
                forward.Normalize();
                Vector3 right = Vector3.zero;
                if (m_UseCameraAsReference)
                {
                    right = Camera.main.transform.right;
                }
                else
                {
                    if (Reference != null)
                    {
                        right = Reference.transform.right;
                    }
                    else
                    {
                        right = cachedTransform.right;
                    }
                }

                if (b_LockMovementOnYPlane)
                {
                    right.y = 0;
                }
                right.Normalize();

                // Shaped but uncurved input, used later for the run-speed threshold.
                inputVectorSetToInput = new Vector2(xAxis, yAxis);

                calculatedDirection = forward * yAxis + right * xAxis;

                // Inversion flips both axes here, while the direct-velocity path flips only X and
                // Z.
                calculatedDirection *= b_InvertControls ? -1f : 1f;
                // Axis values such as (1, 1) map to a length of about 1.41, which is cut back to
                // 1.
                if (calculatedDirection.magnitude > 1)
                {
                    calculatedDirection.Normalize();
                }

                // rotate character towards new direction (only really rotates towards if not standing
                // completely still).
                if (B_RotateTowardsAccelDirection && calculatedDirection != Vector3.zero)
                {
                    // Turns only while there is input, so a still character keeps its last facing.
                    cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, Quaternion.LookRotation(calculatedDirection.normalized), CharacterRotationLerp * Time.fixedDeltaTime * Time.timeScale);
                }

                // With Accelerate off, the method ends here: no given-vector rotation, friction or
                // velocity write takes place.
                if (!Accelerate)
                {
                    return;
                }
            }

            // Also runs in FrictionOnly mode, and can follow the acceleration-direction rotation
            // in the same step.
            if (B_RotateTowardsGivenVector)
            {
                cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation, m_GivenQuaternion, CharacterRotationLerp * Time.fixedDeltaTime * Time.timeScale);
            }

            // Add supplied velocity from the rigidbody.
            m_Velocity = cachedRigidbody.velocity;

            // Apply friction.
            Vector3 horizontalVelocity = m_Velocity;
            if (b_LockMovementOnYPlane)
            {
                horizontalVelocity.y = 0;
            }
            // Example: friction 0.5, fixedDeltaTime 0.02 and velocity (4, -2, 0) with the Y lock
            // give (3.96, -2, 0); without the lock, y also loses 1%.
            m_Velocity -= horizontalVelocity * m_Friction * Time.fixedDeltaTime;

            if (b_FrictionOnly)
            {
                cachedRigidbody.velocity = m_Velocity;
                return;
            }

            // Direct mode sets X and Z to input times fixedDeltaTime times SpeedCoefficient and
            // skips friction, acceleration and limits; for example, input 1, 0.02 and 250 give 5.
            if (!b_SetVelocityToInput)
            {
                // Add acceleration.
                if (!b_ConstantAcceleration)
                {
                    // Example: Acceleration 5, SpeedCoefficient 1, fixedDeltaTime 0.02 and
                    // direction (1, 0, 0) add 0.1 to x each step on top of the frictioned
                    // velocity.
                    Vector3 acceleration = m_Velocity + calculatedDirection * m_Acceleration * Time.fixedDeltaTime * m_SpeedCoefficient;
                    if (m_UseMaxVelocityForInput)
                    {
                        // clamp to maxVelocityForInput.
                        m_Velocity = new Vector3(Mathf.Clamp(acceleration.x, -m_MaxVelocityForInput.x, m_MaxVelocityForInput.x),
                            Mathf.Clamp(acceleration.y, -m_MaxVelocityForInput.y, m_MaxVelocityForInput.y),
                            Mathf.Clamp(acceleration.z, -m_MaxVelocityForInput.z, m_MaxVelocityForInput.z));
                    }
                    else
                    {
                        m_Velocity = acceleration;
                    }
                }
                else
                {
                    // Ignores the input direction and the MaxVelocityForInput clamp.
                    m_Velocity += cachedTransform.forward * m_Acceleration * Time.fixedDeltaTime * m_SpeedCoefficient;
                }

                // This per-axis clamp also limits vertical velocity.
                if (m_UseMaxVelocity)
                {
                    m_Velocity = new Vector3(Mathf.Clamp(m_Velocity.x, -m_MaxVelocity.x, m_MaxVelocity.x),
                        Mathf.Clamp(m_Velocity.y, -m_MaxVelocity.y, m_MaxVelocity.y),
                        Mathf.Clamp(m_Velocity.z, -m_MaxVelocity.z, m_MaxVelocity.z));
                }

                if (m_UseMaxSpeed)
                {
                    float maxSpeedToUse = m_MaxSpeed;
                    // Example: with threshold 0.8, input (0.6, 0.6) has magnitude about 0.85 and
                    // selects RunMaxSpeed.
                    if (m_UseRunMaxSpeed && inputVectorSetToInput.magnitude > m_RunInputThreshold)
                    {
                        maxSpeedToUse = m_RunMaxSpeed;
                    }
                    // Keeps the direction and only shortens the length.
                    if (m_Velocity.sqrMagnitude > maxSpeedToUse * maxSpeedToUse)
                    {
                        m_Velocity = m_Velocity.normalized * maxSpeedToUse;
                    }
                }

                cachedRigidbody.velocity = m_Velocity;
            }
            else
            {
                // Else just set the velocity directly to the calculated input.
                cachedRigidbody.velocity = b_InvertControls ? new Vector3(-calculatedDirectionSetToInput.x, calculatedDirectionSetToInput.y, -calculatedDirectionSetToInput.z) : calculatedDirectionSetToInput;
            }
        }

        /// <summary>
        /// Zeroes linear and angular velocity on the rigidbody as well as the scratch copy.
        /// </summary>
        private void StopAllMovement()
        {
            m_Velocity = Vector3.zero;
            cachedRigidbody.velocity = Vector3.zero;
            cachedRigidbody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Listed in the component's inspector context menu; returns the new state.
        /// </summary>
        [ContextMenu("InvertControls")]
        public bool ToggleInvert()
        {
            b_InvertControls = !b_InvertControls;
            return b_InvertControls;
        }

        /// <summary>
        /// The rotation is applied in FixedUpdate only while B_RotateTowardsGivenVector is set and
        /// either Accelerate or FrictionOnly is on.
        /// </summary>
        public void ChangeRotationGivenQuaternion(Quaternion rot)
        {
            m_GivenQuaternion = rot;
        }
    }
}
