using UnityEngine;

namespace Frantics.Core
{
	/// <summary>
	/// Track main camera all the time, snap position to the a position close to camera
	/// </summary>
	public class AudioListenerTracker : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_ActiveCamera = null;

		///
		// This is kind of a temp solution, seems to fix the issue with music being hefty in some situations
		///
		public void Update()
		{

			// Picks up Camera.main again when no camera is set or the current one has gone
			// inactive, and keeps the old one if there is no main camera.
			if (m_ActiveCamera == null)
			{
				if (Camera.main)
				{
					m_ActiveCamera = Camera.main.gameObject;
				}
			}
			else
			{
				if (!m_ActiveCamera.activeInHierarchy)
				{
					if (Camera.main)
					{
						m_ActiveCamera = Camera.main.gameObject;
					}
				}
			}

			if (m_ActiveCamera != null)
			{
				// Only the position is copied; the listener's rotation is not changed.
				transform.position = m_ActiveCamera.transform.position;
			}
		}
	}
}
