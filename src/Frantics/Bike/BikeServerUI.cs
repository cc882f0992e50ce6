/*
 * Server UI for the bike game. It registers an extra CUSTOM state whose enter handler does
 * nothing, and injects the scene context in Start, so BikeSceneContext is still unset during
 * Awake.
 */
using Frantics.UIServer;
using UnityEngine;
using GalvoNor;
using Frantics.Core;
using TMPro;

namespace Frantics.Bike
{
	public class BikeServerUI : UIServerGameSpecific, IBikeSceneContextInjector
	{
		private FSMState m_CustomState;

		public BikeServerSceneContext BikeSceneContext { get; set; }

		public enum EServerUIState
		{
			CUSTOM = 2,
		}

		protected override void Awake()
		{
			base.Awake();

			m_CustomState = CreateState(EServerUIState.CUSTOM, null, OnEnterCustomToGame, null);
		}

		protected override void Start()
		{
			base.Start();

			this.Inject(gameObject);
		}


		private void OnEnterCustomToGame(FSMState fromState)
		{
		}
	}
}
