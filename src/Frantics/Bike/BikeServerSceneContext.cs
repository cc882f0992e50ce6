/*
 * Gives typed access to the bike game's scene pieces on top of the generic server scene context.
 * Each property resolves its object on first use and keeps it in a private field. Some properties
 * cast a base-class member to its bike type. Others search this object and its children for a
 * component. A lookup that finds nothing is not cached, so later reads search again.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using UnityEngine;

namespace Frantics.Bike
{
	public class BikeServerSceneContext : ServerSceneContext
	{
		/// <summary>
		/// The level name is fixed as "Bike".
		/// </summary>
		public override string LevelName { get { return "Bike"; } }

		public BikeRules BikeRules
		{
			get
			{
				if (m_BikeRules == null)
				{
					// This is an explicit cast, so an assigned rules object of another type throws
					// InvalidCastException. A null stays null and is retried on the next read.
					m_BikeRules = (BikeRules)GameRules;
				}
				return m_BikeRules;
			}
		}

		public BikeGameState SpecificGameState
		{
			get
			{
				if (m_SpecificGameState == null)
				{
					m_SpecificGameState = (BikeGameState)GameState;
				}
				return m_SpecificGameState;
			}
		}

		public BikeNetworking SpecificNetworking
		{
			get
			{
				if (m_BikeNetworking == null)
				{
					m_BikeNetworking = (BikeNetworking)LevelNetworking;
				}
				return m_BikeNetworking;
			}
		}

		public BikePlayerManager SpecificPlayerManager
		{
			get
			{
				if (m_SpecificPlayerManager == null)
				{
					m_SpecificPlayerManager = (BikePlayerManager)PlayerManager;
				}
				return m_SpecificPlayerManager;
			}
		}

		public BikeServerUI SpecificServerUI
		{
			get
			{
				if (m_SpecificServerUI == null)
				{
					// GetComponentInChildren also checks this GameObject itself, and returns the
					// first match it finds.
					m_SpecificServerUI = base.GetComponentInChildren<BikeServerUI>();
				}
				return m_SpecificServerUI;
			}
		}

		public BikeCameraController SpecificCameraController
		{
			get
			{
				if (m_SpecificCameraController == null)
				{
					m_SpecificCameraController = base.GetComponentInChildren<BikeCameraController>();
				}
				return m_SpecificCameraController;
			}
		}

		public BikeTrackManager TrackManager
		{
			get
			{
				if (m_TrackManager == null)
				{
					m_TrackManager = base.GetComponentInChildren<BikeTrackManager>();
				}
				return m_TrackManager;
			}
		}

		public BikeTutorial SpecificTutorial
		{
			get
			{
				if (m_SpecificTutorial == null)
				{
					m_SpecificTutorial = (BikeTutorial)Tutorial;
				}
				return m_SpecificTutorial;
			}
		}


		private BikeRules m_BikeRules;
		private BikeGameState m_SpecificGameState;
		private BikeNetworking m_BikeNetworking;
		private BikePlayerManager m_SpecificPlayerManager;
		private BikeServerUI m_SpecificServerUI;
		private BikeCameraController m_SpecificCameraController;
		private BikeTrackManager m_TrackManager;
		private BikeTutorial m_SpecificTutorial;
	}
}
