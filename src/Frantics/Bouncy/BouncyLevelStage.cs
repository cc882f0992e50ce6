/*
 * One stage of the level that starts raised and can be lowered into its resting place. A
 * BouncyLevelStageManager calls Initialise with the resting position, raise offset and move
 * duration. AnimateLowerStage then lerps the stage down and starts pickup spawns once it lands.
 * The first press of the stage buttons enables an invisible collider. SetStageComplete activates
 * the spike traps and stops pickup spawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Frantics.Bouncy
{
    public class BouncyLevelStage : MonoBehaviour
    {
        [SerializeField] private BouncyPumpPickupManager m_PickupManager = null;
        [SerializeField] private BouncyTrapContainer m_SpikeTrapsContainer = null;
        [SerializeField] private SpawnManager m_SpawnManager = null;
        [SerializeField] private Collider m_InvisibleCollider = null;

        private BouncyLevelStageManager m_Manager = null;
        private Vector3 m_Pos = Vector3.zero;
        /// <summary>
        /// Both positions are local, because SetRaised and the lerp write transform.localPosition.
        /// </summary>
        private Vector3 m_RaisedPos = Vector3.zero;
        private float m_MoveDuration = 0;
        private int m_StageIdx = -1;
        private bool m_HasStageButtonsBeenPressed = false;

        public SpawnManager SpawnManager
        {
            get
            {
                return m_SpawnManager;
            }
        }

        public void Initialise(BouncyLevelStageManager manager, int idx, Vector3 pos, float raisedYOffset, float moveDuration)
        {
            m_Manager = manager;
            m_StageIdx = idx;
            m_Pos = pos;
            m_RaisedPos = m_Pos + Vector3.up * raisedYOffset;
            m_MoveDuration = moveDuration;
            m_HasStageButtonsBeenPressed = false;

            // The invisible collider stays off until the stage buttons are first pressed. It is
            // never turned off again except by a new Initialise.
            m_InvisibleCollider.gameObject.SetActive(false);

            SetRaised(true);
        }

        public void EnabledPickupSpawns(bool enable)
        {
            if (enable)
            {
                m_PickupManager.StartRound();
            }
            else
            {
                m_PickupManager.EndRound();
            }
        }

        public void SetRaised(bool raised)
        {
            transform.localPosition = raised ? m_RaisedPos : m_Pos;
        }

        public void SetStageComplete()
        {
            m_SpikeTrapsContainer.SetActive(true);
            EnabledPickupSpawns(false);
        }

        public void StageButtonsPressed(bool active)
        {
            // Only the first call has any effect; the argument does not change the outcome.
            if (m_HasStageButtonsBeenPressed)
                return;

            m_HasStageButtonsBeenPressed = true;

            m_InvisibleCollider.gameObject.SetActive(true);
        }

        public void AnimateLowerStage()
        {
            StartCoroutine(DoAnimateLowerStage());            
        }

        private IEnumerator DoAnimateLowerStage()
        {
            float endTime = Time.time + m_MoveDuration;
            while (Time.time < endTime)
            {
                // Fraction of the move elapsed. For example, with a 2 s duration and 0.5 s left, t
                // is 1 - 0.5/2 = 0.75.
                float t = 1 - (endTime - Time.time) / m_MoveDuration;
                transform.localPosition = Vector3.Lerp(m_RaisedPos, m_Pos, t);

                yield return null;
            }

            // The last lerp frame usually stops short of t = 1, so the stage is snapped to its
            // resting position. With a zero duration the loop is skipped and this snap happens at
            // once.
            SetRaised(false);
            EnabledPickupSpawns(true);
        }
    }
}
