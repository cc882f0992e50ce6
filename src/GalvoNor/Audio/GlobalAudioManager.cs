using System.Collections;
using System.Collections.Generic;
using Frantics;
using Frantics.Subtitles;
using LansaRex.BelmeLix;
using UnityEngine;
using UnityEngine.Audio;

namespace GalvoNor.Audio
{
	/// <summary>
	/// Answers the audio events: PlayAudio hands back an AudioClipHandle for the sound id (a clip
	/// named after the id), StopAudio stops a handle (fading it out over the delay), and
	/// SetMixerParameter sets a mixer value. It also plays the music and ambience of
	/// ChangeMusicEvent / ChangeAmbientEvent through the same path, one of each at a time. Handles
	/// sound through voices (AudioSources on children of this object) that are reused once a
	/// sound has ended; no sound is made. Each voice sounds through its group of the mixer (the
	/// music, the voice lines, the other sounds) at the volume that group's parameter sets. A line
	/// that the text tables hold a line for (under its sound id) carries that subtitle while it plays.
	/// </summary>
	public class GlobalAudioManager : BaseGameObject
	{
		#region Types

		/// <summary>
		/// What to play and how.
		/// </summary>
		public class PlayConfig
		{
			public string SoundID;
			/// <summary>The handle is created paused; Play or UnPause starts it.</summary>
			public bool StartPaused;
			/// <summary>The sound follows this transform.</summary>
			public Transform Target;
			/// <summary>Seconds before the sound starts.</summary>
			public float Delay;
			/// <summary>Spread of a random pitch around 1 (0.3 gives 0.85 to 1.15).</summary>
			public float PitchRandomisation;
			public bool Loop;
			/// <summary>Positional sound, placed at Position, heard between Min and MaxDistance.</summary>
			public bool In3D;
			public Transform Position;
			public float MinDistance = 1f;
			public float MaxDistance = 500f;
			public AudioRolloffMode VolumeRolloffMode = AudioRolloffMode.Logarithmic;
		}

		/// <summary>
		/// Which sound to stop and how.
		/// </summary>
		public class StopConfig
		{
			public AudioClipHandle PlayingClipHandler;
			/// <summary>Seconds over which the volume fades to nothing before the stop.</summary>
			public float Delay;
			/// <summary>The pitch falls with the volume during the fade.</summary>
			public bool pitch;
		}

		#endregion // Types

		#region Variables

		// The mixer's volume parameters (in decibels) of its music, voice and effects groups.
		private const string MUSIC_VOLUME_PARAM = "Menu_Music";
		private const string VO_VOLUME_PARAM = "Menu_VO";
		private const string SFX_VOLUME_PARAM = "Menu_SFX";

		[SerializeField] private AudioMixer m_AudioMixer = null;

		private readonly Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();
		private readonly Stack<AudioSource> m_FreeVoices = new Stack<AudioSource>();
		private readonly List<AudioClipHandle> m_SoundingHandles = new List<AudioClipHandle>();
		private Transform m_VoicesRoot;
		private int m_VoiceCount;

		private AudioClipHandle m_MusicHandle;
		private AudioList.Sounds m_MusicId = AudioList.Sounds.NONE;
		private AudioClipHandle m_AmbientHandle;
		private AudioClipHandle m_SubtitledHandle;

		#endregion // Variables

		#region Unity

		protected override void Awake()
		{
			base.Awake();

			GameObject voices = new GameObject("Voices");
			m_VoicesRoot = voices.transform;
			m_VoicesRoot.SetParent(cachedTransform, false);

			KNEvents.Instance.AddListener<PlayAudio>(OnPlayAudio);
			KNEvents.Instance.AddListener<StopAudio>(OnStopAudio);
			KNEvents.Instance.AddListener<SetMixerParameter>(OnSetMixerParameter);
			KNEvents.Instance.AddListener<ChangeMusicEvent>(OnChangeMusic);
			KNEvents.Instance.AddListener<ChangeAmbientEvent>(OnChangeAmbient);
		}

		protected override void OnDestroy()
		{
			KNEvents.Instance.RemoveListener<PlayAudio>(OnPlayAudio);
			KNEvents.Instance.RemoveListener<StopAudio>(OnStopAudio);
			KNEvents.Instance.RemoveListener<SetMixerParameter>(OnSetMixerParameter);
			KNEvents.Instance.RemoveListener<ChangeMusicEvent>(OnChangeMusic);
			KNEvents.Instance.RemoveListener<ChangeAmbientEvent>(OnChangeAmbient);

			base.OnDestroy();
		}

		/// <summary>
		/// Lets every sounding handle follow its target and give back its voice once it has ended.
		/// </summary>
		private void LateUpdate()
		{
			AudioClipHandle[] sounding = m_SoundingHandles.ToArray();
			for (int i = 0; i < sounding.Length; i++)
			{
				sounding[i].Tick();
			}
		}

		#endregion // Unity

		#region Events

		private void OnPlayAudio(PlayAudio e)
		{
			e.OutPlayingSource = Play(e.Config);
		}

		private void OnStopAudio(StopAudio e)
		{
			if (e.Config == null || e.Config.PlayingClipHandler == null)
			{
				D.AudioWarning("StopAudio without a handle");
				return;
			}

			StopConfig config = e.Config;
			if (config.Delay > 0f)
			{
				StartCoroutine(FadeOutAndStop(config.PlayingClipHandler, config.Delay, config.pitch, false));
			}
			else
			{
				config.PlayingClipHandler.Stop();
			}
		}

		private void OnSetMixerParameter(SetMixerParameter e)
		{
			if (m_AudioMixer == null)
			{
				D.AudioLog("Mixer parameter " + e.ParamName + " = " + e.Value + " (no mixer)");
				return;
			}
			m_AudioMixer.SetFloat(e.ParamName, e.Value);
		}

		/// <summary>
		/// Fades out the music that plays (over FadeOut seconds) and loops the new one; the same
		/// music asked again keeps playing. NONE leaves no music.
		/// </summary>
		private void OnChangeMusic(ChangeMusicEvent e)
		{
			if (e.MusicId == m_MusicId && m_MusicHandle != null && m_MusicHandle.IsPlaying)
			{
				return;
			}

			if (m_MusicHandle != null)
			{
				if (e.FadeOut > 0f)
				{
					StartCoroutine(FadeOutAndStop(m_MusicHandle, e.FadeOut, false, true));
				}
				else
				{
					m_MusicHandle.Release();
				}
				m_MusicHandle = null;
			}

			m_MusicId = e.MusicId;
			if (e.MusicId != AudioList.Sounds.NONE)
			{
				m_MusicHandle = Play(new PlayConfig { SoundID = AudioList.Get(e.MusicId), Loop = true });
			}
		}

		/// <summary>
		/// Stops the ambience that plays and loops the new one; NONE leaves no ambience.
		/// </summary>
		private void OnChangeAmbient(ChangeAmbientEvent e)
		{
			m_AmbientHandle = AudioClipHandle.ReleaseHandle(m_AmbientHandle);

			if (e.AmbientId != AudioList.Sounds.NONE)
			{
				m_AmbientHandle = Play(new PlayConfig { SoundID = AudioList.Get(e.AmbientId), Loop = true });
			}
		}

		#endregion // Events

		#region Methods

		/// <summary>
		/// Makes the handle for a play config: its clip, the start delay, loop, a random pitch when
		/// asked, and playing unless it starts paused.
		/// </summary>
		private AudioClipHandle Play(PlayConfig config)
		{
			if (config == null)
			{
				D.AudioError("PlayAudio without a config");
				return null;
			}
			if (string.IsNullOrEmpty(config.SoundID))
			{
				D.AudioWarning("PlayAudio without a sound id");
			}

			float pitch = 1f;
			if (config.PitchRandomisation > 0f)
			{
				pitch = Random.Range(1f - config.PitchRandomisation * 0.5f, 1f + config.PitchRandomisation * 0.5f);
			}

			AudioClipHandle handle = new AudioClipHandle(this, GetClip(config.SoundID), config);
			handle.Start(config.Delay, config.Loop, pitch, config.StartPaused);
			return handle;
		}

		/// <summary>
		/// The clip named after the sound id, made once per id.
		/// </summary>
		private AudioClip GetClip(string soundID)
		{
			string clipName = soundID ?? string.Empty;
			AudioClip clip;
			if (!m_Clips.TryGetValue(clipName, out clip))
			{
				clip = AudioClip.Create(clipName, 1, 1, 44100, false);
				m_Clips.Add(clipName, clip);
			}
			return clip;
		}

		/// <summary>
		/// Gives a handle a free voice (a new one when none is free), set up for its clip and config.
		/// </summary>
		internal AudioSource TakeVoice(AudioClipHandle handle, AudioClip clip)
		{
			AudioSource voice = null;
			while (voice == null && m_FreeVoices.Count > 0)
			{
				voice = m_FreeVoices.Pop();
			}
			if (voice == null)
			{
				m_VoiceCount++;
				GameObject voiceObject = new GameObject("Voice " + m_VoiceCount);
				voiceObject.transform.SetParent(m_VoicesRoot, false);
				voice = voiceObject.AddComponent<AudioSource>();
			}

			PlayConfig config = handle.Config;
			voice.clip = clip;
			voice.spatialBlend = config.In3D ? 1f : 0f;
			voice.minDistance = config.MinDistance;
			voice.maxDistance = config.MaxDistance;
			voice.rolloffMode = config.VolumeRolloffMode;

			Transform place = config.Target != null ? config.Target : config.Position;
			voice.transform.position = place != null ? place.position : cachedTransform.position;

			m_SoundingHandles.Add(handle);
			return voice;
		}

		/// <summary>
		/// The linear volume of the mixer group a handle sounds through: the music, the voice lines
		/// (an _INS_ or _FOX_ part in the sound id), or the other sounds; full without a mixer.
		/// </summary>
		internal float GroupVolume(AudioClipHandle handle)
		{
			string soundID = handle.Config.SoundID ?? string.Empty;
			string param = handle == m_MusicHandle ? MUSIC_VOLUME_PARAM
				: soundID.Contains("_INS_") || soundID.Contains("_FOX_") ? VO_VOLUME_PARAM : SFX_VOLUME_PARAM;

			float decibels;
			if (m_AudioMixer == null || !m_AudioMixer.GetFloat(param, out decibels))
			{
				return 1f;
			}
			return Mathf.Pow(10f, decibels / 20f);
		}

		/// <summary>
		/// A line that starts from its beginning shows its subtitle, in the game's language, for as
		/// long as it plays; a line with no text in the tables has none.
		/// </summary>
		internal void StartSubtitles(AudioClipHandle handle)
		{
			string line = NapLoc.Instance.GetText(handle.Config.SoundID);
			if (line == null)
			{
				return;
			}

			m_SubtitledHandle = handle;
			KNEvents.Instance.Raise(new OnSubtitledAudioStarted
			{
				FileName = handle.Config.SoundID,
				Items = new[] { new SubtitleItem { Index = 0, StartTime = 0f, EndTime = handle.ClipDurationToEnd, Text = line } }
			});
		}

		/// <summary>
		/// The subtitled line stopped before its end takes its subtitle away.
		/// </summary>
		internal void StopSubtitles(AudioClipHandle handle)
		{
			if (handle != m_SubtitledHandle)
			{
				return;
			}

			m_SubtitledHandle = null;
			KNEvents.Instance.Raise(new OnSubtitledAudioStopped());
		}

		internal void GiveBackVoice(AudioClipHandle handle, AudioSource voice)
		{
			m_SoundingHandles.Remove(handle);
			if (voice != null)
			{
				voice.clip = null;
				m_FreeVoices.Push(voice);
			}
		}

		/// <summary>
		/// Lowers the volume (and the pitch when asked) to nothing over the duration on the real-time
		/// clock, then stops the handle (or releases it) and puts its volume and pitch back.
		/// </summary>
		private IEnumerator FadeOutAndStop(AudioClipHandle handle, float duration, bool fadePitch, bool release)
		{
			float startVolume = handle.Volume;
			float startPitch = handle.Pitch;
			float startTime = Time.realtimeSinceStartup;

			while (!handle.IsReleased && Time.realtimeSinceStartup - startTime < duration)
			{
				float k = (Time.realtimeSinceStartup - startTime) / duration;
				handle.Volume = Mathf.Lerp(startVolume, 0f, k);
				if (fadePitch)
				{
					handle.Pitch = Mathf.Lerp(startPitch, 0f, k);
				}
				yield return null;
			}

			if (handle.IsReleased)
			{
				yield break;
			}

			handle.Stop();
			handle.Volume = startVolume;
			handle.Pitch = startPitch;
			if (release)
			{
				handle.Release();
			}
		}

		#endregion // Methods
	}
}
