/*
 * Plays an impact sound when a Flap player collides with this object, at most once per 0.6 s.
 */
using UnityEngine;

namespace Frantics.Flap
{
	public class FlapShroom : MonoBehaviour
	{
		private float m_LastCollisionTimeStamp = 0.0f;
		private float m_minTimeBetweenCollisions = 0.6f;

		private void OnCollisionEnter(Collision colInfo)
		{
			if(colInfo.gameObject.GetComponent<FlapPlayer>() != null)
			{
				// Example: hits at 1.0 s and 1.4 s play only once, because the timestamp only
				// updates when the sound plays, while a hit at 1.7 s plays again. Hits in the
				// first 0.6 s of game time are ignored.
				if(Time.time < m_LastCollisionTimeStamp + m_minTimeBetweenCollisions)
				{
					return;
				}
				else
				{
					PlayImpact();
					m_LastCollisionTimeStamp = Time.time;
				}
			}
		}

		private void PlayImpact()
		{
			AudioHelper.PlayAudio(AudioList.Sounds.ICE_BUSH_IMPACT);
		}
	}
}
