/*
 * Moves a player's Rigidbody across the ground from accelerometer readings passed to
 * OnUpdateMovement. Readings are ignored until SetActive(true). The first reading after activation
 * is stored as a calibration rotation. Each physics step, FixedUpdate converts the latest reading
 * into forward and side amounts, maps them onto axes from the main camera, a reference object or
 * this transform, and blends them into the velocity with friction. SetActive(false) or
 * StopAllMovement zeroes all motion.
 */
using UnityEngine;

namespace Frantics.PlayerComponents
{
    [RequireComponent(typeof(ServerPlayer))]
    public class AccelMovementController : GalvoNor.BaseGameObject
    {
        [SerializeField]
        private float m_Acceleration = 5;
        [SerializeField]
        private float m_Friction = 0.5f;

        [SerializeField]
        private bool m_UseCameraAsReference = true;

        /// <summary>
        /// Holds the latest reading. FixedUpdate reuses it every step until a new one arrives, so
        /// movement continues at the last tilt.
        /// </summary>
        private GenericAccelerometerAxis m_CurrentMovement;
        public GenericAccelerometerAxis CurrentMovement { get { return m_CurrentMovement; } }

        private Rigidbody m_Rigidbody;
        public Rigidbody Rigidbody { get { return m_Rigidbody; } }

        private Vector3 m_Velocity;

        [SerializeField]
        private bool b_ConstantAcceleration;

        [SerializeField]
        private bool b_UseMagnitude;

        [SerializeField]
        private GameObject m_Reference;

        public bool Active { get { return b_Active; } }
        public GameObject Reference { get { return m_Reference; } set { m_Reference = value; } }

        private bool b_Active;

        private ServerPlayer m_Player;

        protected override void Awake()
        {
            base.Awake();
            m_Rigidbody = GetComponent<Rigidbody>();
            m_Player = GetComponent<ServerPlayer>();
        }

        public void SetActive(bool active)
        {
            // Repeated calls with the same value return early, so recalibration happens only on a
            // real change from off to on.
            if (b_Active == active)
            {
                return;
            }

            b_Active = active;

            if (b_Active)
            {
                b_Callibrated = false;
            }
            else
            {
                // StopAllMovement calls SetActive(false) again, which returns at once because
                // b_Active is already false.
                StopAllMovement();
            }
        }

        public void OnUpdateMovement(GenericAccelerometerAxis movement)
        {
            if (b_Active == false)
            {
                return;
            }

            m_CurrentMovement = movement;
            CalibrateAccelerometer();

            D.CoreLog.Invoke("m_CurrentMovement = " + m_CurrentMovement, null);

        }

        public void StopAllMovement()
        {
            // Velocities are cleared whether or not the controller was active, because the early
            // return in SetActive does not skip the lines below.
            SetActive(false);
            m_Velocity = Vector3.zero;
            m_Rigidbody.velocity = Vector3.zero;
            m_Rigidbody.angularVelocity = Vector3.zero;
        }

        protected override void Start()
        {
            base.Start();
        }

        private bool b_Callibrated;
        private Quaternion calibrationQuaternion;

        /// <summary>
        /// Runs once per activation, because SetActive(true) resets b_Callibrated.
        /// </summary>
        private void CalibrateAccelerometer()
        {
            if (b_Callibrated == true)
            {
                return;
            }

            Vector3 accelerationSnapshot = new Vector3(m_CurrentMovement.AccelerationX, m_CurrentMovement.AccelerationY, m_CurrentMovement.AccelerationZ);
            // Finds the rotation that turns (0,0,-1) onto the first reading; its inverse turns
            // that reading back onto (0,0,-1). For example, if the first reading is (0,-1,0), the
            // same reading later becomes (0,0,-1), so the forward (y) and side (x) amounts are
            // both 0 and the body does not move.
            Quaternion rotateFromTo = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), accelerationSnapshot);
            calibrationQuaternion = Quaternion.Inverse(rotateFromTo);

            b_Callibrated = true;
        }

        private Vector3 FixAcceleration()
        {
            Vector3 accelerationSnapshot = new Vector3(m_CurrentMovement.AccelerationX, m_CurrentMovement.AccelerationY, m_CurrentMovement.AccelerationZ);
            Vector3 fixedAcceleration = calibrationQuaternion * accelerationSnapshot;
            return fixedAcceleration;
        }

        void FixedUpdate()
        {
            if (b_Active == false || m_CurrentMovement == null)
            {
                return;
            }

            // Returns whenever no main camera exists, even when the camera is not used as the
            // reference.
            if (Camera.main == null)
            {
                return;
            }

            Vector3 moveVector = Vector3.zero;

            float forwardAmount = FixAcceleration().y;
            float sideAmount = FixAcceleration().x;

            // Without magnitude mode, the raw reading is normalized and used without calibration.
            // For example, (0.3,0,0.4) becomes (0.6,0,0.8), giving forward 0.8 and side 0.6.
            if (!b_UseMagnitude)
            {
                Vector3 movement = new Vector3(m_CurrentMovement.AccelerationX, m_CurrentMovement.AccelerationY, m_CurrentMovement.AccelerationZ);
                movement.Normalize();
                forwardAmount = movement.z;
                sideAmount = movement.x;
            }

            Vector3 forward = Vector3.zero;
            if (m_UseCameraAsReference)
            {
                // The reference's up axis serves as forward. Zeroing y below flattens it onto the
                // ground plane before normalizing.
                forward = Camera.main.transform.up;
            }
            else if (Reference != null)
            {
                forward = Reference.transform.up;
            }
            else
            {
                forward = transform.up;
            }
            forward.y = 0;
            forward.Normalize();



            Vector3 right = Vector3.zero;
            if (m_UseCameraAsReference)
            {
                right = Camera.main.transform.right;
            }
            else if (Reference != null)
            {
                right = Reference.transform.right;
            }
            else
            {
                right = transform.right;
            }
            right.y = 0;
            right.Normalize();

            Vector3 moveNormal = Vector3.zero;
            if (m_UseCameraAsReference)
            {
                moveNormal = Camera.main.transform.up;
            }
            else if (Reference != null)
            {
                moveNormal = Reference.transform.up;
            }
            else
            {
                moveNormal = transform.up;
            }
            moveNormal.z = 0;
            moveNormal.Normalize();

            moveVector = forward * forwardAmount + right * sideAmount;


            // After y is zeroed, this holds the horizontal velocity, so friction never slows
            // vertical motion. For example, velocity (4,-2,0) with friction 0.5 and a 0.02 s step
            // loses (0.04,0,0) and becomes (3.96,-2,0).
            Vector3 verticalVelocity = m_Rigidbody.velocity;
            m_Velocity = verticalVelocity;
            verticalVelocity.y = 0;
            m_Velocity -= verticalVelocity * m_Friction * Time.fixedDeltaTime;

            //add constant acceleration in the forward direction. 
            if (!b_ConstantAcceleration)
            {
                m_Velocity += moveVector * m_Acceleration * Time.fixedDeltaTime;
            }
            else
            {
                // Constant acceleration ignores tilt and always pushes along the object's facing.
                m_Velocity += transform.forward * m_Acceleration * Time.fixedDeltaTime;
            }

            // Writing the velocity directly replaces whatever velocity the Rigidbody had at the
            // start of this step.
            m_Rigidbody.velocity = m_Velocity;
        }
    }
}
