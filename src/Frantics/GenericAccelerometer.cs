/*
 * At a fixed interval, reads the device acceleration into one reused GenericAccelerometerAxis and
 * raises AccelDataUpdated on KNEvents with it. On devices without an accelerometer the axis stays
 * at zero but the events still go out. Because every event carries the same object, a listener
 * that keeps a reference will see its values change on later updates. GenericAccelerometerAxis
 * also packs its three floats into a byte buffer and reads them back.
 */
using UnityEngine;
using System;
using GalvoNor;

namespace Frantics
{
    public class GenericAccelerometer : BaseGameObject
    {
        [SerializeField]
        private float m_UpdateInterval = 0.1f;

        private GenericAccelerometerAxis m_AccelAxis;

        private float m_SendAccelInputTimer;

        private bool b_AccelPresent = false;
        private bool b_SendAccelInput = true;
        
        [Range(0, 1)]
        [SerializeField]
        private float m_KeyboardInputMag = 1;
        
        /// <summary>
        /// The axis object is created here, and Update dereferences it once the interval elapses,
        /// so Start must run before the first send.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (SystemInfo.supportsAccelerometer)
            {
                b_AccelPresent = true;
            }
            m_AccelAxis = new GenericAccelerometerAxis();
        }

        public void SetUpdateInterval(float interval)
        {
            m_UpdateInterval = interval;
        }

        private void Update()
        {
            bool sendUpdate = false;

            if (b_SendAccelInput)
            {
                m_SendAccelInputTimer += Time.deltaTime;
                // The interval is subtracted instead of the timer being cleared, so leftover time
                // carries over. For example, with an interval of 0.1 and the timer at 0.13, one
                // event is sent and 0.03 remains. At most one event goes out per frame, even after
                // a long frame.
                if (m_SendAccelInputTimer >= m_UpdateInterval)
                {
                    m_SendAccelInputTimer -= m_UpdateInterval;
                    sendUpdate = true;
                }
            }

            if (sendUpdate)
            {
                if (b_AccelPresent)
                {
                    m_AccelAxis.AccelerationX = Input.acceleration.x;
                    m_AccelAxis.AccelerationY = Input.acceleration.y;
                    m_AccelAxis.AccelerationZ = Input.acceleration.z;
                }

                KNEvents.Instance.Raise(new GenericAccelerometerEvents.AccelDataUpdated
                {
                    accelAxis = m_AccelAxis
                });
            }
        }
    }

    public class GenericAccelerometerAxis
    {
        float accelerationX, accelerationY, accelerationZ;

        public float AccelerationX
        {
            get { return accelerationX; }
            set { accelerationX = value; }
        }

        public float AccelerationY
        {
            get { return accelerationY; }
            set { accelerationY = value; }
        }

        public float AccelerationZ
        {
            get { return accelerationZ; }
            set { accelerationZ = value; }
        }

        /// <summary>
        /// Allocates 16 bytes, but only 12 are filled: X at offset 0, Y at 4 and Z at 8, so the
        /// last four stay zero. BitConverter writes in the machine's byte order.
        /// </summary>
        public byte[] Serialize()
        {
            int dataLength = 4 * 4; //4 bytes per float
            byte[] retVal = new byte[dataLength];

            Array.Copy(BitConverter.GetBytes(accelerationX), 0, retVal, 0, 4);
            Array.Copy(BitConverter.GetBytes(accelerationY), 0, retVal, 4, 4);
            Array.Copy(BitConverter.GetBytes(accelerationZ), 0, retVal, 8, 4);

            return retVal;
        }

        /// <summary>
        /// Reads the same offsets that Serialize writes, so the array needs at least 12 bytes and
        /// must use the same byte order.
        /// </summary>
        public void Deserialize(byte[] data)
        {
            accelerationX = BitConverter.ToSingle(data, 0);
            accelerationY = BitConverter.ToSingle(data, 4);
            accelerationZ = BitConverter.ToSingle(data, 8);
        }

        public override string ToString()
        {
            return "PlayerAccelerometerAxis: accelerationX=" + accelerationX + ", accelerationY=" + accelerationY + ", accelerationZ=" + accelerationZ;
        }
    }
}
