/*
 * Turns a delay into a shared once-per-interval flag: callers ask whether a given delay in seconds
 * has passed, and a lazily created singleton component keeps one timer and one flag per distinct
 * delay value. IsActionTime sets the flag, and the component's Update restarts the timers of
 * flagged delays and then clears every flag.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GalvoNor
{
	// Used to handle time delays in updates
	public class Poller : MonoBehaviour
	{
		static Poller m_Instance;

		private Dictionary<float, float> m_Delays = new Dictionary<float, float>();
		private Dictionary<float, bool> m_ShouldCleanDelay = new Dictionary<float, bool>();

		#region Properties

		/// <summary>
		/// The first access creates a persistent holder object that survives scene loads, so every
		/// caller shares one set of timers.
		/// </summary>
		public static Poller Instance
		{
			get
			{
				if (m_Instance == null)
				{
					GameObject newObj = new GameObject("Time Poller holder");
					m_Instance = newObj.AddComponent<Poller>();
					DontDestroyOnLoad(newObj);
				}
				return m_Instance;
			}
		}

		#endregion

		#region BaseGameObject

		/// <summary>
		/// Callers passing the same delay value share one timer. A new delay starts at zero, so
		/// with delay 0.5 and Time.time 0.7 the first call returns true. The flag stays true until
		/// this component's next Update.
		/// </summary>
		public bool IsActionTime(float delay)
		{
			if (!m_Delays.ContainsKey(delay))
			{
				m_Delays[delay] = 0;
				m_ShouldCleanDelay[delay] = false;
			}

			float timeDelta = Time.time - m_Delays[delay];
			if (timeDelta > delay)
			{
				m_ShouldCleanDelay[delay] = true;
			}

			return m_ShouldCleanDelay[delay];
		}
		#endregion

		#region MonoBehaviour

		#region IUpdateable

		/// <summary>
		/// A flagged delay's timer restarts at the current time. With delay 0.5 flagged at 0.7, it
		/// next reports true only after Time.time passes 1.2.
		/// </summary>
		private void Update()
		{
			foreach (KeyValuePair<float, bool> entry in m_ShouldCleanDelay)
			{
				if (m_ShouldCleanDelay[entry.Key])
				{
					m_Delays[entry.Key] = Time.time;
				}
			}

			foreach (KeyValuePair<float, float> entry in m_Delays)
			{
				m_ShouldCleanDelay[entry.Key] = false;
			}
		}

		#endregion


		#endregion

		#region Static Functions

		public static bool IsTime(float delay)
		{
			return Instance.IsActionTime(delay);
		}

		#endregion
	}
}
