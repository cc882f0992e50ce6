/*
 * Specializes the server scene context for Flap: it reports the level name and exposes the base
 * rules, tutorial, game state and AI manager already cast to their Flap types.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Flap
{
	public class FlapSceneContext : ServerSceneContext
	{
		private FlapRules m_FlapRules;
		private FlapTutorial m_SpecificTutorial;
		private FlapGameState m_SpecificGameState;

		public override string LevelName
		{
		    get
		    {
		        return "Flap";
		    }
		}
		
		/// <summary>
		/// Cast once and cached; the explicit cast throws if GameRules is not a FlapRules, and a
		/// null result is cast again on the next read.
		/// </summary>
		public FlapRules	FlapRules
		{
			get
			{
				if(m_FlapRules == null)                
				{
					m_FlapRules = (FlapRules)GameRules;
				}
				return m_FlapRules;
			}
		}

		public FlapTutorial SpecificTutorial
		{
			get 
			{
				if(m_SpecificTutorial == null)
				{
					m_SpecificTutorial = (FlapTutorial)Tutorial;
				}
				return m_SpecificTutorial;
			}
		}

		public FlapGameState SpecificGameState
		{
		    get
		    {
		        if (m_SpecificGameState == null)
		        {
		            m_SpecificGameState = (FlapGameState) GameState;
		        }
		        return m_SpecificGameState;
		    }
		}

		/// <summary>
		/// Not cached but cast on every read, and null when there is no AI manager, which
		/// FlapPlayerManager checks for.
		/// </summary>
		public FlapAIManager SpecificAIManager
		{
			get
			{
				return (FlapAIManager)AIManager;
			}
		}

        public bool TutorialSettings
        {
            get;
            set;
        }
	}
}
