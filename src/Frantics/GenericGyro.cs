/*
 * At a fixed interval, computes a tilt vector, stores its x and y in one reused GyroAxisMessage,
 * flags the device as upside down from z, and raises GyroDataUpdated on KNEvents. The static
 * GetAdjustedGyroInput picks the source: gyroscope gravity, unless the local profile forces the
 * accelerometer, then the accelerometer, then WASD keys. Sensor values are rotated by
 * FlowConfig.NeutralRotation and reshaped by ApplyGyroModifications; key values are not.
 * LastGyroAxis points at the same reused message, so it changes with each update.
 */
using UnityEngine;
using TMPro;

namespace Frantics
{
    public partial class GenericGyro : MonoBehaviour
    {
        [SerializeField]
        private float m_DeadZoneAngleDeg = 5f;
        [SerializeField]
        private float m_YPosRangeDeg = 30f;
        [SerializeField]
        private float m_YNegRangeDeg = 30f;
        [SerializeField]
        private float m_XPosRangeDeg = 30f;
        [SerializeField]
        private float m_XNegRangeDeg = 30f;

        private GyroAxisMessage m_GyroAxis;
        private bool b_GyroPresent = false;
        private bool b_SendGyroInput = true;
        [SerializeField]
        private float m_UpdateInterval = 0.03333333f;

        public GyroAxisMessage LastGyroAxis { get; private set; }
        public bool IsDeviceUpsideDown { get; private set; }
        public float LastZValue { get; private set; }

        private float m_SendGyroInputTimer;

        private Frantics.UIClient.UIClientGeneric m_UIClientGeneric;

        protected void Start()
        {
            if (SystemInfo.supportsGyroscope)
            {
                Input.gyro.enabled = true;
                b_GyroPresent = true;
            }
            m_GyroAxis = new GyroAxisMessage();

            // When this component is present, its game rules decide whether Y is zeroed; in GYRO2D
            // mode the input keeps only X.
            m_UIClientGeneric = GetComponent<Frantics.UIClient.UIClientGeneric>(); //may be null. 
        }

        public void SetUpdateInterval(float interval)
        {
            m_UpdateInterval = interval;
        }

        private void Update()
        {
            bool sendUpdate = false;

            if (b_SendGyroInput)
            {
                m_SendGyroInputTimer += Time.deltaTime;
                // As in the accelerometer sender, the leftover time carries over, and at most one
                // event is sent per frame.
                if (m_SendGyroInputTimer >= m_UpdateInterval)
                {
                    m_SendGyroInputTimer -= m_UpdateInterval;
                    sendUpdate = true;
                }
            }

            if (sendUpdate)
            {
                Vector3 adjustedInput = Vector3.zero;
                //if it's null, it's not a 2D game. 
                if (m_UIClientGeneric != null)
                {
                    adjustedInput = GetAdjustedGyroInput(m_UIClientGeneric.ClientSceneContext.GameRules.GameControlsMode == Core.EGameControlsMode.GYRO2D);
                }
                else
                {
                    adjustedInput = GetAdjustedGyroInput(false);
                }
                LastZValue = adjustedInput.z;//For robot debugging only.

                // A z above the configured threshold marks the device as upside down. X and Y are
                // copied unchanged in both cases.
                if (adjustedInput.z > FranticsSettings.FlowConfig.GyroInvertedZThreshold)
                {
                    m_GyroAxis.gravityX = adjustedInput.x;
                    m_GyroAxis.gravityY = adjustedInput.y;
                    IsDeviceUpsideDown = true;
                }
                else
                {
                    m_GyroAxis.gravityX = adjustedInput.x;
                    m_GyroAxis.gravityY = adjustedInput.y;
                    IsDeviceUpsideDown = false;
                }
                m_GyroAxis.isDeviceUpsideDown = IsDeviceUpsideDown;

                m_LastValidInput = new Vector2(m_GyroAxis.gravityX, m_GyroAxis.gravityY);

                GalvoNor.KNEvents.Instance.Raise(new GenericGyroEvents.GyroDataUpdated
                {
                    gyroAxis = m_GyroAxis
                });

                LastGyroAxis = m_GyroAxis;
            }
        }

        /// <summary>
        /// Static, so it can be called without an instance. A null LocalProfile.Instance counts as
        /// not forcing the accelerometer.
        /// </summary>
        public static Vector3 GetAdjustedGyroInput(bool ignoreY = false)
        {
            bool forceAccelerometer = false;
            if(Core.LocalProfile.Instance != null)
            {
                forceAccelerometer = Core.LocalProfile.Instance.UseAccelerometer;
            }

            Vector3 retVal = Vector3.zero;
            if (SystemInfo.supportsGyroscope && !forceAccelerometer)
            {
                // The neutral rotation is applied before Y is zeroed, so ignoreY discards the
                // rotated Y rather than the raw one.
                retVal = Quaternion.Euler(FranticsSettings.FlowConfig.NeutralRotation) * Input.gyro.gravity;

                if (ignoreY)
                {
                    retVal.y = 0;
                }

                retVal = ApplyGyroModifications(retVal);
            }
            else if (SystemInfo.supportsAccelerometer)
            {
                retVal = Quaternion.Euler(FranticsSettings.FlowConfig.NeutralRotation) * Input.acceleration;

                if (ignoreY)
                {
                    retVal.y = 0;
                }

                retVal = ApplyGyroModifications(retVal);
            }
            else
            {
                // Opposite keys cancel: holding D and A together gives x = 0. Z is fixed at -1,
                // and these values skip ApplyGyroModifications, so they stay at -1, 0 or 1.
                retVal.x = (Input.GetKey(KeyCode.D) ? 1 : 0) + (Input.GetKey(KeyCode.A) ? -1 : 0);
                retVal.y = (Input.GetKey(KeyCode.W) ? 1 : 0) + (Input.GetKey(KeyCode.S) ? -1 : 0);
                retVal.z = -1;

                if(ignoreY)
                {
                    retVal.y = 0;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Scales all three axes, clamps each to [-1, 1], then changes the length of the XY pair by
        /// a curve while keeping its direction. For example, with a factor of 2, x 0.3 and y 0.4
        /// become 0.6 and 0.8, whose magnitude is 1; both are then multiplied by curve(1). Z is
        /// only scaled and clamped.
        /// </summary>
        private static Vector3 ApplyGyroModifications(Vector3 input)
        {
            // direct range adjustment to fit -1, 1 with vanilla FranticsSettings.FlowConfig.GyroInputRangeFactor.
            input.x *= FranticsSettings.FlowConfig.GyroInputRangeFactor;
            input.y *= FranticsSettings.FlowConfig.GyroInputRangeFactor;
            input.z *= FranticsSettings.FlowConfig.GyroInputRangeFactor;

            // this just to be sure theses don't go out of bond 
            input.x = Mathf.Clamp(input.x, -1f, 1f);
            input.y = Mathf.Clamp(input.y, -1f, 1f);
            input.z = Mathf.Clamp(input.z, -1f, 1f);

            // improve feeling of extreme input, capped at vanilla -1, 1.
            Vector2 inputValue = new Vector2(input.x, input.y);
            float magnitude = inputValue.magnitude;
            // The new length is magnitude * curve(magnitude). A zero XY vector stays zero, because
            // its normalized form is zero.
            inputValue = inputValue.normalized * magnitude * FranticsSettings.FlowConfig.GyroGravityMagnitudeFactorCurve.Evaluate(magnitude);
            input.x = inputValue.x;
            input.y = inputValue.y;

            return input;
        }
    }
}
