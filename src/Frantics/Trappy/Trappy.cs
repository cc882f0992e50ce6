/*
 * Gives the Trappy level typed, cached access to its scene-wide services, and lets components find
 * that context. Each property either casts a base-class service (rules, networking, game state,
 * camera, player manager, tutorial) or searches child components once, then returns the stored
 * reference on later calls. Components that implement the injector interface call Inject from
 * their own Awake to store the nearest TrappySceneContext above them in the hierarchy.
 */
using UnityEngine;
using Frantics.Core;

namespace Frantics.Trappy
{
	public class TrappySceneContext : ServerSceneContext
	{
		private TrappyRules m_TrappyRules;
		private TrappyFieldsManager m_FieldsManager;
		private TrappyNetworking m_TrappyNetworking;
		private TrappyGameState m_TrappyGameState;
		private TrappyServerUI m_TrappyServerUI;
		private TrappyCameraController m_TrappyCameraController;
		private TrappyPlayerManager m_TrappyPlayerManager;
		private TrappyTutorial m_SpecificTutorial;

		public override string LevelName { get { return "Trappy"; } }

		public TrappyRules TrappyRules
		{
			get
			{
				// The null check is the cache: a null base value is looked up again on every
				// access, and a base object of the wrong type throws on the cast.
				if(m_TrappyRules == null)
				{
					m_TrappyRules = (TrappyRules)GameRules;
				}
				return m_TrappyRules;
			}
		}
		public TrappyFieldsManager FieldsManager
		{
			get
			{
				if(m_FieldsManager == null)
				{
					// GetComponentInChildren searches this object and its active descendants and
					// keeps the first match.
					m_FieldsManager = GetComponentInChildren<TrappyFieldsManager>();
				}
				return m_FieldsManager;
			}
		}
		public TrappyNetworking Networking
		{
			get
			{
				if(m_TrappyNetworking == null)
				{
					m_TrappyNetworking = (TrappyNetworking)LevelNetworking;
				}
				return m_TrappyNetworking;
			}
		}
		public TrappyGameState TrappyGameState
		{
			get
			{
				if(m_TrappyGameState == null)
				{
					m_TrappyGameState = (TrappyGameState)GameState;
				}
				return m_TrappyGameState;
			}
		}
		public TrappyServerUI TrappyServerUI
		{
			get
			{
				if(m_TrappyServerUI == null)
				{
					m_TrappyServerUI = GetComponentInChildren<TrappyServerUI>();
				}
				return m_TrappyServerUI;
			}
		}

		public TrappyCameraController TrappyCameraController
		{
			get
			{
				if(m_TrappyCameraController == null)
				{
					m_TrappyCameraController = (TrappyCameraController)CameraController;
				}
				return m_TrappyCameraController;
			}
		}

		public TrappyPlayerManager SpecificPlayerManager
		{
			get
			{
				if(m_TrappyPlayerManager == null)
				{
					m_TrappyPlayerManager = (TrappyPlayerManager)PlayerManager;
				}
				return m_TrappyPlayerManager;
			}
		}

		public TrappyTutorial SpecificTutorial
		{
			get
			{
				if(m_SpecificTutorial == null)
				{
					m_SpecificTutorial = (TrappyTutorial)Tutorial;
				}
				return m_SpecificTutorial;
			}
		}
	}

	public static class ITrappySceneContextInjectorExtensions
	{
		public static void Inject(this ITrappySceneContextInjector context, GameObject gameObject)
		{
			// Passing true includes inactive objects, so the context is found even when its object
			// is inactive.
			context.Trappy = gameObject.GetComponentInParent<TrappySceneContext>(true);
			if(context.Trappy == null)
			{
				// Only a warning is logged, and the caller's Trappy property is left null.
				D.GameWarning("Missing " + typeof(TrappySceneContext).Name + " in scene!");
				return;
			}
		}
	}
}
