using UnityEngine;
using GalvoNor;

namespace Frantics.Core {
	public class TimeManagerPausedLevelChanged : KNBaseEvent
	{
		public int PauseLevel;
	}

	public class TimeManagerPausedStateChanged : KNBaseEvent
	{
		public bool Paused;
	}

	public class TimeManagerAudioPausedStateChanged : KNBaseEvent
	{
		public bool Paused;
	}

	/// <summary>
	/// unique class containing a customized unity wait for real seconds
	/// Can be placed in manner like yield return new WaitForPlatypusRealtime( 2f);
	/// </summary>
	public class WaitForPlatypusRealtime : CustomYieldInstruction
	{
		private float m_EndTime;

		public WaitForPlatypusRealtime( float duration)
		{
			// The end time is fixed at construction on the PlatypusTime clock. For example, at 10
			// with duration 2 it waits until 12; zero or negative durations finish at the first
			// check.
			m_EndTime = TimeManager.Instance.PlatypusTime + duration;
		}

		public override bool keepWaiting {
			get { return TimeManager.Instance.PlatypusTime < m_EndTime; }
		}
	}
}
