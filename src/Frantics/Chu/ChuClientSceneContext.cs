/*
 * Gives Chu code typed access to the base client context. Rules and networking are cast once from
 * the base properties, the UI is found among child components, and each result is cached on first
 * use. The injector extension fills an object's context from its own or an ancestor GameObject.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Frantics.Chu
{
	public class ChuClientSceneContext : Core.ClientSceneContext
	{
		#region Variables

		private ChuRules m_ChuRules;
		private ChuNetworking m_ChuNetworking;

		private ChuClientUI m_SpecificClientUI;
		#endregion

		public override string LevelName => "Chu";
		public ChuRules ChuRules
		{
			get
			{
				if (m_ChuRules == null)
				{
					// The cast throws if GameRules is not a ChuRules, and stays null while
					// GameRules is null.
					m_ChuRules = (ChuRules)GameRules;
				}
				return m_ChuRules;
			}
		}
		public ChuNetworking SpecificNetworking
		{
			get
			{
				if (m_ChuNetworking == null)
				{
					m_ChuNetworking = (ChuNetworking)LevelNetworking;
				}
				return m_ChuNetworking;
			}
		}
		public ChuClientUI SpecificClientUI
		{
			get
			{
				if (m_SpecificClientUI == null)
				{
					m_SpecificClientUI = GetComponentInChildren<ChuClientUI>();
				}
				return m_SpecificClientUI;
			}
		}
	}

	public static class ChuClientSceneContextInjector
	{
		public static void Inject(this IChuClientSceneContextInjector context, GameObject gameObject)
		{
			// GetComponentInParent searches this GameObject first and then its ancestors.
			context.ChuClientSceneContext = gameObject.GetComponentInParent<ChuClientSceneContext>();

			if (context.ChuClientSceneContext == null)
			{
				// If no context is found, a warning is logged and the property is left null.
				D.GameWarning("Missing " + typeof(ChuClientSceneContext).Name + " in scene!", null);
				return;
			}
		}
	}
}
