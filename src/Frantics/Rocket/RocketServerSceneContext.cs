/*
 * Server scene context for the rocket level, giving typed access to the level's shared services.
 * Most properties cast a base-class member to its rocket type, or search this object's active
 * children for a component, and cache the result in a private field on first access. A null result
 * is not cached, so the cast or search runs again on the next read. The vacuum force, door
 * lightbulbs and door animator come straight from inspector-assigned fields.
 */
using Frantics.Core;
using Frantics.Hot;
using UnityEngine;

namespace Frantics.Rocket
{
	public class RocketServerSceneContext : ServerSceneContext
	{
		//----------------------- SERIALIZED FIELDS ------------------------//
		[SerializeField] RocketForceTrigger m_VacuumForce;
		[SerializeField]
		private HotLightBulbController m_DoorsLightbulbs;
		[SerializeField]
		private Animator m_DoorsAnimator;

		//-------------------------- SHORTCUTS -----------------------------//
		public RocketRules				RocketRules
		{
			get
			{
				if (m_RocketRules == null)
				{
					// A direct cast, so a rules asset of any other type throws
					// InvalidCastException rather than returning null.
					m_RocketRules = (RocketRules)GameRules;
				}
				return m_RocketRules;
			}
		}

		public RocketGameState			SpecificGameState
		{
			get
			{
				if (m_SpecificGameState == null)
				{
					m_SpecificGameState = (RocketGameState)GameState;
				}
				return m_SpecificGameState;
			}
		}

		public RocketNetworking			SpecificNetworking
		{
			get
			{
				if (m_RocketNetworking == null)
				{
					m_RocketNetworking = (RocketNetworking)LevelNetworking;
				}
				return m_RocketNetworking;
			}
		}

		public RocketPlayerManager	SpecificPlayerManager
		{
			get
			{
                if (m_SpecificPlayerManager == null)
                {
                    // PlayerManager must be the RocketPlayerManager, or this cast throws.
                    m_SpecificPlayerManager = (RocketPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
			}
		}

		public RocketServerUI	SpecificServerUI
		{
			get
			{
                if (m_SpecificServerUI == null)
                {
                    // GetComponentInChildren checks this object first, then its active children.
                    m_SpecificServerUI = GetComponentInChildren<RocketServerUI>() as RocketServerUI;
                }
                return m_SpecificServerUI;
			}
		}
		
		public RocketLavaManager	LavaManager
		{
			get
			{
                if (m_LavaManager == null)
                {
                    m_LavaManager = GetComponentInChildren<RocketLavaManager>() as RocketLavaManager;
                }
                return m_LavaManager;
			}
		}
		
		public RocketPartManager	PartManager
		{
			get
			{
                if (m_PartManager == null)
                {
                    m_PartManager = GetComponentInChildren<RocketPartManager>() as RocketPartManager;
                }
                return m_PartManager;
			}
		}

		public RocketAssembleManager	AssembleManager
		{
			get
			{
                if (m_AssembleManager == null)
                {
                    m_AssembleManager = GetComponentInChildren<RocketAssembleManager>() as RocketAssembleManager;
                }
                return m_AssembleManager;
			}
		}

		public RocketTutorial	SpecificTutorial
		{
			get
			{
                if (m_SpecificTutorial == null)
                {
                    m_SpecificTutorial = (RocketTutorial)Tutorial;
                }
                return m_SpecificTutorial;
			}
		}

		public RoundLayouts	RoundLayouts
		{
			get
			{
                if (m_RoundLayouts == null)
                {
                    m_RoundLayouts = GetComponentInChildren<RoundLayouts>() as RoundLayouts;
                }
                return m_RoundLayouts;
			}
		}

		public RocketForceTrigger  VacuumForce
		{
			get { return m_VacuumForce; }
		}

		public HotLightBulbController DoorsLightbulbs
		{
			get
			{
				return m_DoorsLightbulbs;
			}
		}

		public Animator DoorsAnimator
		{
			get
			{
				return m_DoorsAnimator;
			}
		}

		//---------------------------- FIELDS ----------------------------//
		// Caches.
		RocketRules			m_RocketRules;
		RocketGameState		m_SpecificGameState;
		RocketNetworking	m_RocketNetworking;
		RocketPlayerManager	m_SpecificPlayerManager;
		RocketServerUI		m_SpecificServerUI;
		RocketLavaManager	m_LavaManager;
		RocketPartManager   m_PartManager;
		RocketAssembleManager	m_AssembleManager;
		RocketTutorial		m_SpecificTutorial;
		RoundLayouts		m_RoundLayouts;

		public GameObject	VacuumSpawn;

		/// <summary>
		/// Fixed level name for this context.
		/// </summary>
		public override string	LevelName { get { return "Rocket"; } }
	}
}
