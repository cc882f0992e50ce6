/*
 * Client scene context for the bike level. On first access it casts the base GameRules and
 * LevelNetworking to their bike types, finds the BikeClientUI among its children, and caches each
 * result. An extension method lets components find this context through their parent chain.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Bike
{
	public class BikeClientSceneContext : ClientSceneContext
	{
		public override string LevelName { get { return "Bike"; } }

		public BikeRules BikeRules
		{
			get
			{
				// The cast throws if GameRules is not BikeRules, and the result is cached only
				// once it is non-null.
				if(m_BikeRules == null)
				{
					m_BikeRules = (BikeRules)GameRules;
				}
				return m_BikeRules;
			}
		}

		public BikeNetworking SpecificNetworking
		{
			get
			{
				if(m_BikeNetworking == null)
				{
					m_BikeNetworking = (BikeNetworking)LevelNetworking;
				}
				return m_BikeNetworking;
			}
		}

		public BikeClientUI SpecificClientUI
		{
			get
			{
				if(m_SpecificClientUI == null)
				{
					m_SpecificClientUI = GetComponentInChildren<BikeClientUI>();
				}
				return m_SpecificClientUI;
			}
		}

		private BikeRules m_BikeRules;
		private BikeNetworking m_BikeNetworking;
		private BikeClientUI m_SpecificClientUI;
	}

	public static class BikeClientSceneContextInjector
	{
		public static void Inject(this IBikeClientSceneContextInjector context, GameObject gameObject)
		{
			// GetComponentInParent searches this object and its ancestors; when nothing is found,
			// a warning is logged and the property stays null.
			context.BikeClientSceneContext = gameObject.GetComponentInParent<BikeClientSceneContext>();

			if (context.BikeClientSceneContext == null)
			{
				D.GameWarning("Missing " + typeof(BikeServerSceneContext).Name + " in scene!");
				return;
			}
		}
	}
}
