/*
 * Plays a timed list of subtitle items by raising start and end callbacks as an internal clock
 * advances. StartSubtitles clears state and stores the items. Each Update advances the clock, ends
 * visible items whose end time has passed, then starts at most one next item. Only m_Index is
 * checked for starting, so items are expected in start-time order.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Subtitles
{
	public class SubtitlePlayer : BaseGameObject
	{
		public delegate void SubtitleEvent(int index, string text);

		private int m_Index;
		private SubtitleItem[] m_Items;
		private float m_CurrentTime;

		private List<int> m_VisibleSubtitles = new List<int>(50);

		public SubtitleEvent OnSubtitleStarted;
		public SubtitleEvent OnSubtitleEnded;

		public void StartSubtitles(SubtitleItem[] items)
		{
			ClearSubtitles();

			m_Items = items;
		}

		public void ClearSubtitles()
		{
			m_Items = null;
			m_Index = 0;
			m_CurrentTime = 0;
			m_VisibleSubtitles.Clear();
		}

		private void Update()
		{
			if (m_Items == null || m_Items.Length == 0)
			{
				return;
			}

			if (m_Index >= m_Items.Length && m_VisibleSubtitles.Count == 0)
			{
				return;
			}

			// A paused game freezes subtitles, and this also avoids dividing by zero below.
			if (Time.timeScale == 0f)
			{
				return;
			}

			// Time.deltaTime is scaled by timeScale, so dividing by it gives real time. Example:
			// timeScale 0.5 and a scaled delta of 0.01 add 0.02 seconds.
			float scalePitch = 1.0f / Time.timeScale;

			m_CurrentTime += Time.deltaTime * scalePitch;

			// The loop goes backwards because HideSubtitle removes entries from the list.
			for (int i = m_VisibleSubtitles.Count - 1; i >= 0; i--)
			{
				int index = m_VisibleSubtitles[i];

				if (m_Items[index].EndTime < m_CurrentTime)
				{
					HideSubtitle(index);
				}
			}

			// Only one subtitle can start per frame, even if several start times have passed.
			if (m_Index < m_Items.Length && m_Items[m_Index].StartTime < m_CurrentTime)
			{
				ShowSubtitle(m_Index);
			}
		}

		void HideSubtitle(int index)
		{
			m_VisibleSubtitles.Remove(index);
			OnSubtitleEnded(index, m_Items[index].Text);
		}

		void ShowSubtitle(int index)
		{
			m_VisibleSubtitles.Add(index);
			OnSubtitleStarted(index, m_Items[index].Text);
			m_Index = index + 1;
		}
	}
}
