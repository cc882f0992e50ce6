/*
 * While enabled, toggles a warning visual every m_FlashInterval seconds and plays the warning
 * sound each time it turns on, including the show in OnEnable.
 */
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuGroundWarning : MonoBehaviour
	{
		[SerializeField] GameObject m_Visual;

		private float m_Timer;
		[SerializeField] private float m_FlashInterval = 0.3f;

		void OnEnable()
		{
			m_Timer = 0.0f;
			if (m_Visual != null)
			{
				AudioHelper.PlayAudio(AudioList.Sounds.CHU_WARNING_SOUND);
				m_Visual.SetActive(true);
			}
		}

		void Update()
		{
			m_Timer += Time.deltaTime;

			if (m_Timer >= m_FlashInterval)
			{
				// Subtracting, rather than zeroing, carries leftover time so the flash keeps its
				// rhythm at uneven frame rates.
				m_Timer -= m_FlashInterval;
				if (m_Visual != null)
				{
					if (!m_Visual.activeInHierarchy)
					{
						AudioHelper.PlayAudio(AudioList.Sounds.CHU_WARNING_SOUND);
					}
					
					m_Visual.SetActive(!m_Visual.activeInHierarchy);
				}

			}
		}

	}
}
