/*
 * Server scene context for the Psycho level that hands out Psycho-typed views of the generic
 * services on its base class. Every typed property except SpecificGameState casts or searches once
 * and caches the result, repeating only while the cache compares equal to null. Scene components
 * get this context through the Inject extension, which searches their parents.
 */
namespace Frantics.Psycho
{
	using Avatars;
	using static D;
	using UIClient;
	using Core;
	using Networking;
	using UnityEngine;

	public class PsychoSceneContext : ServerSceneContext
	{
		private PsychoRules m_PsychoRules;
		private PsychoNetworking m_JogNetworking;
		private PsychoPoolManager m_PoolManager;
		private PsychoPrefabList m_PrefabList;
		private PsychoTutorial m_SpecificTutorial;

		public override string LevelName
		{
			get
			{
				return "Psycho";
			}
		}

		public PsychoRules PsychoRules
		{
			get
			{
				if (m_PsychoRules == null)
				{
					// This is a hard cast, so a GameRules holding another rules type throws
					// InvalidCastException.
					m_PsychoRules = (PsychoRules)GameRules;
				}

				return m_PsychoRules;
			}
		}

		public PsychoGameState SpecificGameState
		{
			get
			{
				return (PsychoGameState)GameState;
			}
		}

		public PsychoNetworking Networking
		{
			get
			{
				if (m_JogNetworking == null)
				{
					m_JogNetworking = (PsychoNetworking)LevelNetworking;
				}

				return m_JogNetworking;
			}
		}

		public PsychoPoolManager PoolManager
		{
			get
			{
				if (m_PoolManager == null)
				{
					// The search covers this object and its children, so the pool manager must sit
					// on or under it.
					m_PoolManager = GetComponentInChildren<PsychoPoolManager>();
				}

				return m_PoolManager;
			}
		}

		public PsychoPrefabList PrefabList
		{
			get
			{
				if (m_PrefabList == null)
				{
					m_PrefabList = GetComponentInChildren<PsychoPrefabList>();
				}

				return m_PrefabList;
			}
		}

		public PsychoTutorial SpecificTutorial
		{
			get
			{
				if (m_SpecificTutorial == null)
				{
					m_SpecificTutorial = (PsychoTutorial)Tutorial;
				}

				return m_SpecificTutorial;
			}
		}
	}
	public static class IPsychoSceneContextInjectorExtensions
	{
		public static void Inject(this IPsychoSceneContextInjector context, GameObject gameObject)
		{
			// Passing true includes inactive parents; when nothing is found, the property stays
			// null after the warning.
			context.PsychoSceneContext = gameObject.GetComponentInParent<PsychoSceneContext>(true);
			if (context.PsychoSceneContext == null)
			{
				GameWarning("Missing " + typeof(PsychoSceneContext).Name + " in scene!", null);
				return;
			}
		}
	}
}
