using UnityEngine;

namespace GalvoNor.Audio
{
	/// <summary>
	/// A sound handed out by the GlobalAudioManager. The handle keeps the sound's state itself
	/// (playing, paused, position, loop, pitch, volume) on the real-time clock, so it answers
	/// IsPlaying and the remaining duration like a playing clip would; no sound is made. While it
	/// sounds it holds one of the manager's voices (an AudioSource) and mirrors its state on it.
	/// A released handle does nothing more.
	/// </summary>
	public class AudioClipHandle
	{
		#region Variables

		private readonly GlobalAudioManager m_Manager;
		private readonly AudioClip m_Clip;
		private readonly GlobalAudioManager.PlayConfig m_Config;

		private AudioSource m_Voice;
		private bool m_Playing;
		private bool m_Paused;
		private bool m_Released;
		private bool m_Loop;
		private float m_Pitch = 1f;
		private float m_Volume = 1f;
		private float m_StartDelay;

		// While sounding, the clock time at which the clip was at position 0; otherwise the position
		// kept for a later UnPause.
		private float m_StartTime;
		private float m_Position;

		#endregion // Variables

		#region Constructors

		internal AudioClipHandle(GlobalAudioManager manager, AudioClip clip, GlobalAudioManager.PlayConfig config)
		{
			m_Manager = manager;
			m_Clip = clip;
			m_Config = config;
		}

		#endregion // Constructors

		#region Getters/Setters

		/// <summary>
		/// True from Play until the clip has run out (never for a loop), except while paused or
		/// stopped; also true during a start delay, like an engine source.
		/// </summary>
		public bool IsPlaying
		{
			get { return m_Playing && !m_Paused && (m_Loop || PlayedSeconds() < ClipLength); }
		}

		internal bool IsPaused
		{
			get { return m_Playing && m_Paused; }
		}

		/// <summary>
		/// Length of the clip in seconds.
		/// </summary>
		public float ClipLength
		{
			get { return m_Clip != null ? m_Clip.length : 0f; }
		}

		/// <summary>
		/// Seconds left until the clip ends, at the current pitch.
		/// </summary>
		public float ClipDurationToEnd
		{
			get
			{
				if (!m_Playing || m_Pitch <= 0f)
				{
					return 0f;
				}
				return Mathf.Max(0f, ClipLength - Time) / m_Pitch;
			}
		}

		/// <summary>
		/// Play position within the clip, in seconds.
		/// </summary>
		public float Time
		{
			get
			{
				if (!m_Playing)
				{
					return 0f;
				}
				if (m_Paused)
				{
					return m_Position;
				}

				float played = Mathf.Max(0f, PlayedSeconds());
				if (m_Loop && ClipLength > 0f)
				{
					return played % ClipLength;
				}
				return Mathf.Min(played, ClipLength);
			}
			set
			{
				m_Position = Mathf.Clamp(value, 0f, ClipLength);
				if (m_Playing && !m_Paused)
				{
					m_StartTime = Clock - m_Position / m_Pitch;
				}
			}
		}

		public bool Loop
		{
			get { return m_Loop; }
			set
			{
				m_Loop = value;
				if (m_Voice != null)
				{
					m_Voice.loop = value;
				}
			}
		}

		public float Pitch
		{
			get { return m_Pitch; }
			set
			{
				// The position is kept, so the rest of the clip plays at the new speed.
				float position = Time;
				m_Pitch = Mathf.Max(0.01f, value);
				if (m_Playing && !m_Paused)
				{
					m_StartTime = Clock - position / m_Pitch;
				}
				if (m_Voice != null)
				{
					m_Voice.pitch = m_Pitch;
				}
			}
		}

		public float Volume
		{
			get { return m_Volume; }
			set
			{
				m_Volume = value;
				if (m_Voice != null)
				{
					m_Voice.volume = value * m_Manager.GroupVolume(this);
				}
			}
		}

		/// <summary>
		/// The voice this handle sounds through, or null while it is silent. Only valid until the
		/// sound ends: the voice then serves other handles.
		/// </summary>
		public AudioSource UnsafeAudioSource
		{
			get { return m_Voice; }
		}

		internal bool IsReleased
		{
			get { return m_Released; }
		}

		internal GlobalAudioManager.PlayConfig Config
		{
			get { return m_Config; }
		}

		private static float Clock
		{
			get { return UnityEngine.Time.realtimeSinceStartup; }
		}

		#endregion // Getters/Setters

		#region Methods

		/// <summary>
		/// Releases the handle when there is one and gives back null, to clear the caller's field:
		/// handle = AudioClipHandle.ReleaseHandle(handle).
		/// </summary>
		public static AudioClipHandle ReleaseHandle(AudioClipHandle handle)
		{
			if (handle != null)
			{
				handle.Release();
			}
			return null;
		}

		/// <summary>
		/// Plays the clip from its start (after the start delay of the play config, the first time).
		/// </summary>
		public void Play()
		{
			if (m_Released)
			{
				D.AudioWarning("Play on a released AudioClipHandle: " + m_Config.SoundID);
				return;
			}

			float delay = m_StartDelay;
			m_StartDelay = 0f;
			m_Playing = true;
			m_Paused = false;
			m_Position = 0f;
			m_StartTime = Clock + delay;

			if (TakeVoice())
			{
				m_Voice.PlayDelayed(delay);
				m_Manager.StartSubtitles(this);
			}
		}

		public void Stop()
		{
			if (m_Released)
			{
				return;
			}

			m_Playing = false;
			m_Paused = false;
			m_Position = 0f;
			if (m_Voice != null)
			{
				m_Voice.Stop();
				m_Manager.StopSubtitles(this);
			}
			GiveBackVoice();
		}

		public void Pause()
		{
			if (m_Released || !m_Playing || m_Paused)
			{
				return;
			}

			m_Position = Time;
			m_Paused = true;
			if (m_Voice != null)
			{
				m_Voice.Pause();
			}
		}

		/// <summary>
		/// Continues a paused clip from where it was (a clip created paused starts from its start).
		/// </summary>
		public void UnPause()
		{
			if (m_Released || !m_Playing || !m_Paused)
			{
				return;
			}

			m_Paused = false;
			m_StartTime = Clock + m_StartDelay - m_Position / m_Pitch;
			m_StartDelay = 0f;

			if (TakeVoice())
			{
				m_Voice.UnPause();
				if (m_Position == 0f)
				{
					m_Manager.StartSubtitles(this);
				}
			}
		}

		/// <summary>
		/// Stops the sound and ends the handle; it does nothing afterwards.
		/// </summary>
		public void Release()
		{
			if (m_Released)
			{
				return;
			}

			Stop();
			m_Released = true;
		}

		/// <summary>
		/// Prepares the handle as the play config asks: the start delay, loop, pitch and, unless it
		/// starts paused, playing.
		/// </summary>
		internal void Start(float delay, bool loop, float pitch, bool startPaused)
		{
			m_StartDelay = Mathf.Max(0f, delay);
			Loop = loop;
			Pitch = pitch;

			if (startPaused)
			{
				m_Playing = true;
				m_Paused = true;
				m_Position = 0f;
			}
			else
			{
				Play();
			}
		}

		/// <summary>
		/// Called each frame by the manager while the handle holds a voice: follows the target, sounds
		/// at the volume of its mixer group, and gives the voice back once the clip has ended.
		/// </summary>
		internal void Tick()
		{
			if (m_Voice == null)
			{
				return;
			}

			if (m_Config.Target != null)
			{
				m_Voice.transform.position = m_Config.Target.position;
			}
			m_Voice.volume = m_Volume * m_Manager.GroupVolume(this);

			if (!IsPlaying && !IsPaused)
			{
				m_Voice.Stop();
				GiveBackVoice();
			}
		}

		private float PlayedSeconds()
		{
			return (Clock - m_StartTime) * m_Pitch;
		}

		/// <summary>
		/// Makes sure the handle holds a voice; false when the manager is gone.
		/// </summary>
		private bool TakeVoice()
		{
			if (m_Voice == null && m_Manager != null)
			{
				m_Voice = m_Manager.TakeVoice(this, m_Clip);
				m_Voice.loop = m_Loop;
				m_Voice.pitch = m_Pitch;
				m_Voice.volume = m_Volume * m_Manager.GroupVolume(this);
			}
			return m_Voice != null;
		}

		private void GiveBackVoice()
		{
			if (m_Voice != null)
			{
				if (m_Manager != null)
				{
					m_Manager.GiveBackVoice(this, m_Voice);
				}
				m_Voice = null;
			}
		}

		#endregion // Methods
	}
}
