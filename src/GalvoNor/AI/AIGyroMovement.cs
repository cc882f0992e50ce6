/*
 * Turns an AI's summed steering forces into simulated tilt input. Each frame, Update sums
 * WeighedForce over every AISteering component on the same GameObject. It then normalizes or
 * clamps the sum, writes it into the gravity axes of a gyro network message and raises that
 * message. Initialize must run first, and it needs a BaseAI on the same object to stamp the
 * player's Guid.
 */
using Frantics.Bike;
using GalvoNor;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GalvoNor.AI
{
    public class AIGyroMovement : BaseGameObject
    {
        private BaseAI m_NpcAI;
        private NetworkEvent<GyroAxisMessage> m_GyroEvent;
        private bool m_CanMove = true;
        [SerializeField]
        private bool m_UpIsZ;
        private bool m_InvertX = true;

        [SerializeField]
        private bool m_NormalizeMoveVector = true;

        private List<AISteering> m_Steerings = new List<AISteering>();
        public bool CanMove
        {
            set { m_CanMove = value; }
        }

        public bool InvertX
        {
            set { m_InvertX = value; }
        }
        public bool UpIsZ
        {
            set { m_UpIsZ = value; }
        }
        public bool NormalizeMoveVector
        {
            set { m_NormalizeMoveVector = value; }
        }
        public void Initialize(NetworkEvent<GyroAxisMessage> gyroEvent)
        {
            m_NpcAI = GetComponent<BaseAI>();
            m_GyroEvent = gyroEvent;
            // Tags the message with the AI player's Guid, so the raised event reads as that
            // player's input.
            m_GyroEvent.PlayerGuid = m_NpcAI.Player.Guid;
        }

        private void Update()
        {
            if (m_GyroEvent == null || !m_CanMove)
                return;

            var moveVec = CalculateMoveVector();
           
            // Only two axes reach the message. With UpIsZ, Z feeds gravityY, negated. For example,
            // a move of (0.6, 0, 0.8) gives gravityY -0.8, or 0.8 when UpIsZ is false and the same
            // value sits in y.
            if (m_UpIsZ)
            {
                moveVec.y = 0;
                m_GyroEvent.Message.gravityY = -moveVec.z;
            }
            else
            {
                moveVec.z = 0;
                m_GyroEvent.Message.gravityY = moveVec.y;
            }

            m_GyroEvent.Message.gravityX = m_InvertX ? -moveVec.x : moveVec.x;
           
            KNEvents.Instance.Raise(m_GyroEvent);
        }
        private Vector3 CalculateMoveVector()
        {
            var moveVec = Vector3.zero;
            // Steerings are fetched again every frame, so components added or destroyed take
            // effect on the next Update.
            m_Steerings = GetComponents<AISteering>().ToList();
            for (int i = 0; i < m_Steerings.Count; i++)
                moveVec += m_Steerings[i].WeighedForce;

            // Normalizing keeps only direction, so (3, 0, 4) becomes (0.6, 0, 0.8). Otherwise each
            // axis is clamped on its own, so (3, 0, -0.5) becomes (1, 0, -0.5).
            if (m_NormalizeMoveVector)
                return moveVec.normalized;

            return new Vector3(Mathf.Clamp(moveVec.x, -1, 1), Mathf.Clamp(moveVec.y, -1, 1), Mathf.Clamp(moveVec.z, -1, 1));
        }

        public void ClearAllSteerings()
        {
            var allSteerings = GetComponents<AISteering>();
            for (int i = 0; i < allSteerings.Length; i++)
            {
                // Unity's Destroy is deferred to the end of the frame, so this frame's Update may
                // still read these steerings.
                Destroy(allSteerings[i]);
            }
        }

    }
}
