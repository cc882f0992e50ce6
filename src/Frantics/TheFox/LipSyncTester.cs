/*
 * Test hook that plays the fox drama named by the serialized trigger string through the assigned
 * drama controller.
 */
using UnityEngine;

namespace Frantics.TheFox
{
	public class LipSyncTester : MonoBehaviour
	{
		public LipSync Lip;

		[SerializeField]
		private FoxAdditiveController m_FoxAdditiveController;
		[SerializeField]
		private FoxDramaController m_FoxDramaController;
		[SerializeField]
		private string m_Trigger;
		
		public void Test()
		{
			m_FoxDramaController.PlayFoxDrama(m_Trigger);
		}
	}
}
