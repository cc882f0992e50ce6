/*
 * Shows one of two scene layouts by player count: three players or fewer get the 3-player layout,
 * otherwise the 4-player one. GetActiveLayout returns the 3-player layout when it is active, else
 * the 4-player one.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Heavy
{
    public class HeavyPlayerCountDependentLayouts : BaseGameObject
    {
		[SerializeField]
		private GameObject m_3PlayerLayout;
		[SerializeField]
		private GameObject m_4PlayerLayout;

		public void Activate(int playerCount)
		{
			if (playerCount <= 3)
			{
				m_3PlayerLayout.SetActive(true);
				m_4PlayerLayout.SetActive(false);
			}
			else
			{
				m_3PlayerLayout.SetActive(false);
				m_4PlayerLayout.SetActive(true);
			}
		}

		public GameObject GetActiveLayout()
		{
			if (m_3PlayerLayout.activeSelf)
			{
				return m_3PlayerLayout;
			}
			else
			{
				return m_4PlayerLayout;
			}
		}
    }
}
