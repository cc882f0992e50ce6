using UnityEngine;
using GalvoNor;

namespace Frantics.Core
{
	/// <summary>
	/// Owner of the game's clocks: nested pause levels (every SetPaused(true) is paired with a
	/// SetPaused(false)), nested audio pause, slow motion with or without a duration, and the
	/// PlatypusTime clock that runs on real time but stops while the game is paused.
	/// The events it raises are declared beside it in TimeManager.cs.
	/// </summary>
	public class TimeManager : BaseGameObject
	{
		#region Fields

		private static TimeManager m_Instance = null;

		private int m_PauseLevel = 0;
		private int m_AudioPauseLevel = 0;

		private float m_PlatypusTime = 0f;
		private float m_PlatypusDeltaTime = 0f;

		private bool m_SlowMoActive = false;
		private float m_SlowMoFactor = 1f;
		/// <summary>
		/// End of the running slow motion on the PlatypusTime clock; negative when it lasts until
		/// StopSlowMo.
		/// </summary>
		private float m_SlowMoEndTime = -1f;

		#endregion

		#region Properties

		/// <summary>
		/// Null until the boot object's TimeManager wakes.
		/// </summary>
		public static TimeManager Instance
		{
			get { return m_Instance; }
		}

		public bool IsPaused
		{
			get { return m_PauseLevel > 0; }
		}

		public bool IsAudioPaused
		{
			get { return m_AudioPauseLevel > 0; }
		}

		/// <summary>
		/// How many pauses are open at once; 0 when the game runs.
		/// </summary>
		public int CurrentPauseLevel
		{
			get { return m_PauseLevel; }
		}

		/// <summary>
		/// Seconds of real time during which the game was not paused. Slow motion does not slow
		/// it down.
		/// </summary>
		public float PlatypusTime
		{
			get { return m_PlatypusTime; }
		}

		/// <summary>
		/// The real time of the last frame, or 0 while paused.
		/// </summary>
		public float PlatypusDeltaTime
		{
			get { return m_PlatypusDeltaTime; }
		}

		#endregion

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			m_Instance = this;
			ApplyTimeScale();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (m_Instance == this)
			{
				m_Instance = null;
			}
		}

		private void Update()
		{
			m_PlatypusDeltaTime = IsPaused ? 0f : Time.unscaledDeltaTime;
			m_PlatypusTime += m_PlatypusDeltaTime;

			// A timed slow motion ends on the PlatypusTime clock, so a pause holds it.
			if (m_SlowMoActive && m_SlowMoEndTime >= 0f && m_PlatypusTime >= m_SlowMoEndTime)
			{
				StopSlowMo();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Opens (true) or closes (false) one pause level; the game stands still while any level
		/// is open.
		/// </summary>
		public void SetPaused(bool paused)
		{
			bool wasPaused = IsPaused;

			if (paused)
			{
				m_PauseLevel++;
			}
			else if (m_PauseLevel > 0)
			{
				m_PauseLevel--;
			}
			else
			{
				D.CoreWarning("TimeManager: SetPaused(false) without a matching SetPaused(true)");
				return;
			}

			D.CoreLog("TimeManager: pause level " + m_PauseLevel);
			ApplyTimeScale();

			KNEvents.Instance.Raise(new TimeManagerPausedLevelChanged() { PauseLevel = m_PauseLevel });

			if (wasPaused != IsPaused)
			{
				KNEvents.Instance.Raise(new TimeManagerPausedStateChanged() { Paused = IsPaused });
			}
		}

		/// <summary>
		/// Opens (true) or closes (false) one audio pause level; all sound stops while any level
		/// is open.
		/// </summary>
		public void SetAudioPaused(bool paused)
		{
			bool wasPaused = IsAudioPaused;

			if (paused)
			{
				m_AudioPauseLevel++;
			}
			else if (m_AudioPauseLevel > 0)
			{
				m_AudioPauseLevel--;
			}
			else
			{
				D.CoreWarning("TimeManager: SetAudioPaused(false) without a matching SetAudioPaused(true)");
				return;
			}

			if (wasPaused != IsAudioPaused)
			{
				D.CoreLog("TimeManager: audio paused " + IsAudioPaused);
				AudioListener.pause = IsAudioPaused;
				KNEvents.Instance.Raise(new TimeManagerAudioPausedStateChanged() { Paused = IsAudioPaused });
			}
		}

		/// <summary>
		/// Scales game time by factor. A positive duration (seconds of PlatypusTime) ends it by
		/// itself; -1 keeps it until StopSlowMo. A new call replaces the running slow motion.
		/// </summary>
		public void StartSlowMo(float factor, float duration = -1f)
		{
			m_SlowMoActive = true;
			m_SlowMoFactor = factor;
			m_SlowMoEndTime = duration > 0f ? m_PlatypusTime + duration : -1f;

			D.CoreLog("TimeManager: slow motion x" + factor + (duration > 0f ? " for " + duration + "s" : " until stopped"));
			ApplyTimeScale();
		}

		public void StopSlowMo()
		{
			if (!m_SlowMoActive)
			{
				return;
			}

			m_SlowMoActive = false;
			m_SlowMoFactor = 1f;
			m_SlowMoEndTime = -1f;

			D.CoreLog("TimeManager: slow motion stopped");
			ApplyTimeScale();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// A pause wins over slow motion; the slow motion factor comes back when the last pause
		/// closes.
		/// </summary>
		private void ApplyTimeScale()
		{
			if (IsPaused)
			{
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = m_SlowMoActive ? m_SlowMoFactor : 1f;
			}
		}

		#endregion
	}
}
