/*
 * Starts the waterfall sound as a 3D source on this object's transform each time it is enabled,
 * and releases the sound when disabled. Volume rolls off linearly between the serialized min and
 * max distances. When the object is selected in the editor, those distances are drawn as green and
 * red wire spheres.
 */
using GalvoNor.Audio;
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuWaterfallSound : GalvoNor.BaseGameObject
	{
		[SerializeField]float m_MinDistance;
		
		[SerializeField] float m_MaxDistance;
		
		private AudioClipHandle m_AudioSource;
		
		/// <summary>
		/// OnEnable
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			// Releases any handle still held before playing, so enabling the object again never
			// leaves an earlier sound handle behind.
			m_AudioSource = AudioClipHandle.ReleaseHandle(m_AudioSource);

			GlobalAudioManager.PlayConfig playConfig = new GlobalAudioManager.PlayConfig()
			{
				SoundID = AudioList.Get(AudioList.Sounds.CHU_WATERFALL),
				In3D = true,
				Position = this.cachedTransform,
				MinDistance = m_MinDistance,
				MaxDistance = m_MaxDistance,
				VolumeRolloffMode = AudioRolloffMode.Linear
			};

			m_AudioSource = AudioHelper.PlayAudio(playConfig);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			
			m_AudioSource = AudioClipHandle.ReleaseHandle(m_AudioSource);
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(this.cachedTransform.position, m_MinDistance);
			
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(this.cachedTransform.position, m_MaxDistance);
		}
	}
}
