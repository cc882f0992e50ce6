/*
 * On the first trigger entry by an object with a FlapPlayer component, pushes each rope rigidbody
 * with an impulse along that player's forward direction. b_Triggered makes every later entry do
 * nothing.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Flap
{
    public class FlapFinishlineRopeBreaker : BaseGameObject
    {
        [SerializeField]
        private Rigidbody[] m_Breaktargets;

        [SerializeField]
        private float m_BreakForce = 300.0f;

        private bool b_Triggered;

        private void OnTriggerEnter(Collider col)
        {
            if (!b_Triggered && col.gameObject.GetComponent<FlapPlayer>() != null)
            {
				b_Triggered = true;
				for (int i = 0; i < m_Breaktargets.Length; i++)
				{
					m_Breaktargets[i].AddForce(col.gameObject.transform.forward * m_BreakForce, ForceMode.Impulse);
				}
			}
        }

        /// <summary>
        /// Editor test that pushes along world forward instead of a player's facing, and ignores
        /// the trigger flag.
        /// </summary>
        [ContextMenu("Test Breaking")]
        private void TEST_Break()
        {
            for (int i = 0; i < m_Breaktargets.Length; i++)
            {
                m_Breaktargets[i].AddForce(Vector3.forward * m_BreakForce, ForceMode.Impulse);
            }
        }
    }
}
