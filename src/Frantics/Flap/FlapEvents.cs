/*
 * Defines the KNEvents payloads for Flap. Player events carry a GUID string, round events carry a
 * phase, and camera shake events carry shake settings.
 */
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Flap
{
	#region Player Events
	public abstract class FlapPlayerEvent : KNBaseEvent
	{
		public string PlayerGUID;
	}

	public class FlapPlayerKilledEvent : FlapPlayerEvent
	{
	}

	public class FlapPlayerFinishedLevel : FlapPlayerEvent
	{
		public Vector3 Position;
	}
	#endregion

	#region Game State Events
	public class FlapRoundEvent : KNBaseEvent
	{
		/// <summary>
		/// FlapGameState raises PreRoundStarted at the round intro, RoundStarted when the intro
		/// finishes and RoundEnded on round reset.
		/// </summary>
		public enum EState { PreRoundStarted, RoundStarted, RoundEnded}

		public EState State;
	}
	#endregion

	public class FlapCameraShake : KNBaseEvent
	{
		public CameraShakeModuleSettings ShakeSettings;
	}
}
