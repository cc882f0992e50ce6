/*
 * Keeps one round layout active at a time and looks up AI checkpoints for the current round. Start
 * turns every main and tutorial layout on and then off once, and then calls Reset. NextRound,
 * GoToSpecificRound and GoToSpecificTutorialRound each deactivate the current layout, set the
 * shared index, cap it at the last entry of their array, and activate the chosen layout. That same
 * index picks the checkpoint set in GetAICheckpoint and the layout in GetCurrentActiveRoundLayout,
 * whichever array set it.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Core
{
	public class RoundLayouts : BaseGameObject
	{
		[SerializeField] GameObject[] m_RoundLayouts = new GameObject[0];
		[SerializeField] GameObject[] m_TutorialRoundLayouts = new GameObject[0];

		/// <summary>
		/// Each entry matches the main layout with the same index; GetAICheckpoint reads it with
		/// m_CurrentActiveLayoutIndex.
		/// </summary>
		[SerializeField]
		RoundCheckpoints[] m_RoundAICheckpoints;

		GameObject m_CurrentActiveLayout;
		/// <summary>
		/// Reset sets this to -1, so the first NextRound afterwards moves it to 0.
		/// </summary>
		int m_CurrentActiveLayoutIndex;

		[System.Serializable]
		public class RoundCheckpoints
		{
			public GameObject[] Checkpoints;
		}

		protected override void Start()
		{
			base.Start();
			
			// disable all rounds by default
			// note - the disable all layouts seems to be required to force it to initialize each round layout
			for (int i = 0; i < m_RoundLayouts.Length; i++) 
			{
				m_RoundLayouts[i].SetActive(true);
				m_RoundLayouts[i].SetActive(false);
			}
			
			for (int i = 0; i < m_TutorialRoundLayouts.Length; i++)
			{
				m_TutorialRoundLayouts[i].SetActive(true);
				m_TutorialRoundLayouts[i].SetActive(false);
			}
			// Runs after the toggling loops, so layout 0 is the one left active.
			Reset();
		}

		public GameObject NextRound()
		{
			if (m_CurrentActiveLayout != null)
			{
				m_CurrentActiveLayout.SetActive(false);
			}
			m_CurrentActiveLayout = null;
			// The index only grows here; the check below caps it. Example with 3 layouts: index 2
			// becomes 3, is capped back to 2, and the last round is shown again.
			m_CurrentActiveLayoutIndex++;

			if (m_CurrentActiveLayout == null)
			{
				if(m_CurrentActiveLayoutIndex >= m_RoundLayouts.Length)
				{
					m_CurrentActiveLayoutIndex = m_RoundLayouts.Length - 1; // when demo round limit reached, make sure to stop at the final round
				}

				m_CurrentActiveLayout = m_RoundLayouts[m_CurrentActiveLayoutIndex];
			}

			if (m_CurrentActiveLayout != null) 
			{
				m_CurrentActiveLayout.SetActive(true);
			}
		
			return m_CurrentActiveLayout;
		}

		public GameObject GoToSpecificRound(int round){
			if (m_CurrentActiveLayout != null)
			{
				m_CurrentActiveLayout.SetActive(false);
			}
			m_CurrentActiveLayout = null;

			// The index is taken as given; only values past the end are capped.
			m_CurrentActiveLayoutIndex = round;

			if (m_CurrentActiveLayout == null)
			{
				if(m_CurrentActiveLayoutIndex >= m_RoundLayouts.Length){
						m_CurrentActiveLayoutIndex = m_RoundLayouts.Length -1; // when demo round limit reached, make sure to stop at the final round
				}
				
				m_CurrentActiveLayout = m_RoundLayouts[m_CurrentActiveLayoutIndex];
			}

			if (m_CurrentActiveLayout != null) 
			{
				m_CurrentActiveLayout.SetActive(true);
			}
		
			return m_CurrentActiveLayout;
		}

		public GameObject GoToSpecificTutorialRound(int round)
		{
			if (m_CurrentActiveLayout != null)
			{
				m_CurrentActiveLayout.SetActive(false);
			}
			m_CurrentActiveLayout = null;

			// This shares the index with the main rounds, so GetAICheckpoint and
			// GetCurrentActiveRoundLayout then read the main arrays at a tutorial index.
			m_CurrentActiveLayoutIndex = round;

			if (m_CurrentActiveLayout == null)
			{
				if(m_CurrentActiveLayoutIndex >= m_TutorialRoundLayouts.Length)
				{
					m_CurrentActiveLayoutIndex = m_TutorialRoundLayouts.Length -1; // when demo round limit reached, make sure to stop at the final round
				}
				
				m_CurrentActiveLayout = m_TutorialRoundLayouts[m_CurrentActiveLayoutIndex];
			}

			if (m_CurrentActiveLayout != null) 
			{
				m_CurrentActiveLayout.SetActive(true);
			}
		
			return m_CurrentActiveLayout;
		}


		public void Reset()
		{
			// Layout 0 is activated and stored as current while the index stays -1. The next
			// NextRound deactivates layout 0 and then activates index 0 again. Other layouts are
			// not turned off here.
			m_CurrentActiveLayoutIndex = -1;
			m_CurrentActiveLayout = null;

			for (int i = 0; i < m_RoundLayouts.Length; i++) 
			{
				if(i==0){
					m_RoundLayouts[i].SetActive(i==0);
					m_CurrentActiveLayout = m_RoundLayouts[i];
				}
			}
		}

		public GameObject GetCurrentActiveRoundLayout() 
		{
			int idx = m_CurrentActiveLayoutIndex;
			// An index of -1 after Reset, or one past the end, falls back to layout 0.
			if (idx < 0 || idx >= m_RoundLayouts.Length)
			{
				idx = 0;
			}
			return m_RoundLayouts[idx];
		}

		public void DisableAllLayouts()
		{
			// Only main layouts are turned off here; tutorial layouts and m_CurrentActiveLayout
			// are left as they are.
			for (int i = 0; i < m_RoundLayouts.Length; i++)
			{
				m_RoundLayouts[i].SetActive(false);
			}
		}

		public GameObject GetAICheckpoint(int checkpointIdx)
		{
			// Returns null before any round is chosen (index -1) or when no checkpoint set exists
			// for this round.
			if (m_CurrentActiveLayoutIndex < 0 || m_CurrentActiveLayoutIndex >= m_RoundAICheckpoints.Length)
			{
				return null;
			}
			GameObject[] layoutCheckPoints = m_RoundAICheckpoints[m_CurrentActiveLayoutIndex].Checkpoints;

			if (checkpointIdx < 0 || checkpointIdx >= layoutCheckPoints.Length)
			{
				return null;
			}

			return layoutCheckPoints[checkpointIdx];
			
		}
	}
}
