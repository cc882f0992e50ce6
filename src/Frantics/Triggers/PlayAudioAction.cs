/*
 * Plays a sound when fired and, on revert, releases the stored clip handle and keeps whatever
 * ReleaseHandle returns. The sound comes from one of two paths. One is an avatar sound, found by
 * walking up from the triggering collider to its ServerPlayer. The other is a global sound whose
 * delay, 3D flag, position and distance range come from the inspector.
 */
using Frantics.PlayerComponents;

using UnityEngine;

namespace Frantics.Triggers
{
	public class PlayAudioAction : BaseAction
	{
		
        #region Public

        public static string path { get { return "Audio/"; } }

        #endregion Public
        
        #region Inspector Variables
		
		[Header("'Play Audio' Specific Settings")]
		[SerializeField] private AudioList.Sounds m_SoundId			= 0;
		/// <summary>
		/// When this is set, the delay, 3D, play point and distance settings below are not used;
		/// only the sound id and the player matter.
		/// </summary>
		[SerializeField] private bool m_PlayAnimalSpecificSound		= default;
		[SerializeField] private float m_Delay						= default;
        [SerializeField] private bool m_PlayIn3D                    = default;
        [SerializeField] private Transform m_PlayPoint              = null;
        [SerializeField] private float m_MinDistance                = default;
        [SerializeField] private float m_MaxDistance                = default;

		#endregion Inspector Variables
		
		#region Private

		private GalvoNor.Audio.AudioClipHandle m_AudioSource = null;

		#endregion Private
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			if (this.m_PlayAnimalSpecificSound == true)
			{
				ServerPlayer player = this.FindPlayerInParentsRecursively(other.transform);
				// If no player is found in the collider's parent chain, no sound plays and the
				// earlier handle is kept.
				if(player != null)
				{
					m_AudioSource = AudioHelper.PlayAvatarAudio(this.m_SoundId, player.PlayerID);
				}
			}
			else
			{
                GalvoNor.Audio.GlobalAudioManager.PlayConfig playConfig = new GalvoNor.Audio.GlobalAudioManager.PlayConfig();
                playConfig.SoundID = AudioList.Get(this.m_SoundId);
                playConfig.Delay = m_Delay;
                playConfig.In3D = m_PlayIn3D;
                
                // This allows us to play it on a specific point.
                Transform playPoint = this.cachedTransform;
                // Without a play point, the sound is placed at this action's own transform.
                if (this.m_PlayPoint != null)
                {
                    playPoint = this.m_PlayPoint;
                }

                playConfig.Position = playPoint;
                playConfig.MinDistance = m_MinDistance;
                playConfig.MaxDistance = m_MaxDistance;
                this.m_AudioSource = AudioHelper.PlayAudio(playConfig);
			}
		}
		
		#endregion Events
		
		
		
		
		
		#region Functions
		
		protected override void Revert(Collider other)
		{
			base.Revert(other);

			//Stop audio here...
			this.m_AudioSource = GalvoNor.Audio.AudioClipHandle.ReleaseHandle(this.m_AudioSource);
		}
		
		//Doesn't require specific component from within ServerPlayer class so perform a simpler version then.
		private ServerPlayer FindPlayerInParentsRecursively(Transform t)
		{
			// Checks the given transform first, then climbs one parent per call; going past the
			// root returns null.
			if (t == null)
			{
				return null;
			}
			
			ServerPlayer player = t.GetComponent<ServerPlayer>();
			
			if(player != null)
			{
				return player;
			}
			
			return this.FindPlayerInParentsRecursively(t.parent);
		}
		
		#endregion Functions
		
		
	}
}
