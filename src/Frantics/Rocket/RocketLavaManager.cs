/*
 * Raises a lava rigidbody at a fixed speed once started, and on reset returns it to the position
 * recorded in Awake; the reset first stops every coroutine on this object, which ends the rise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Frantics.Rocket
{
    public class RocketLavaManager : GalvoNor.BaseGameObject
    {
        [SerializeField]
        Rigidbody m_LavaBody;

        [SerializeField]
        float m_RiseSpeed = 1;

        Vector3 m_LavaDefaultPos;

        protected override void Awake()
        {
            base.Awake();
            m_LavaDefaultPos = m_LavaBody.position;
        }

        public void Reset()
        {
            StopAllCoroutines();
            m_LavaBody.position = m_LavaDefaultPos;
        }

        public void StartLavaRise()
        {
            D.GameLog("StartLavaRise!", null);
            StartCoroutine(AnimateLavaRise());
        }

        IEnumerator AnimateLavaRise()
        {
            while (true)
            {
                // The body moves speed times the fixed step on each physics step, e.g. speed 1
                // with a 0.02 step rises 0.02 per step.
                Vector3 newPos = m_LavaBody.position + Vector3.up * m_RiseSpeed * Time.fixedDeltaTime;
                m_LavaBody.MovePosition(newPos);
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
