/*
 * Previews a spring launch from the context menu. Trigger fires the spring and jump animations,
 * moves the parent to height 3 and slows time. Update then eases the visuals toward the parent
 * plus the offset. Reset restores normal time and the idle pose.
 */
using UnityEngine;

public class SpringTest : MonoBehaviour {

	[SerializeField] Animator m_SpringAnimator;
	[SerializeField] bool m_SpringHalf = false;
	[SerializeField] Animator m_PlayerAnimator;
	[SerializeField] GameObject m_PlayerParent;
	[SerializeField] GameObject m_PlayerVisuals;
	[SerializeField] Vector3 m_VisualOffset = Vector3.zero;
	[SerializeField] Vector3 m_CurrentPosition;
	[SerializeField] float m_timeScale = 0.2f;

	bool m_Triggered = false;

	[ContextMenu("Trigger")]
	void Trigger()
	{
		string springString = m_SpringHalf ? "SpringUpHalf" : "SpringUp";

		m_SpringAnimator.SetTrigger(springString);
		m_PlayerAnimator.SetTrigger("Jump Start");
		m_Triggered = true;

		m_PlayerParent.transform.position = Vector3.zero;
		m_PlayerVisuals.transform.position = m_CurrentPosition = m_VisualOffset;

		Vector3 jumpPos = m_PlayerParent.transform.position;
		jumpPos.y = 3f;
		m_PlayerParent.transform.position = jumpPos;

		Time.timeScale = m_timeScale;
	}

	[ContextMenu("Reset")]
	void Reset()
	{
		Time.timeScale = 1f;

		m_PlayerAnimator.SetTrigger("Idle");
		m_Triggered = true;

		m_PlayerParent.transform.position = Vector3.zero;
		m_PlayerVisuals.transform.position = m_CurrentPosition = m_VisualOffset;

	}

	void Update()
	{
		if(m_Triggered)
		{
			// Each frame closes a fraction of the remaining gap. For example, a 0.02 s delta gives
			// 0.24 of the distance. Clamp01 keeps the factor at 1 or below, so the visuals never
			// pass the target.
			m_CurrentPosition = m_CurrentPosition + ((m_PlayerParent.transform.position + m_VisualOffset) - m_CurrentPosition) * Mathf.Clamp01(Time.deltaTime * 12f);

			m_PlayerVisuals.transform.position = m_CurrentPosition;
		}
	}
	
}
