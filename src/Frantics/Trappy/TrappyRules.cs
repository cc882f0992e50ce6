/*
 * Holds the tunable Trappy values as a ScriptableObject asset, created from the editor menu Game
 * rules/Trappy. Instance looks up the active rules once, from the server scene context or, if
 * there is none, from the client scene context, and caches them in a static field.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.Trappy
{
	[CreateAssetMenu(menuName = "Game rules/Trappy")]
	public class TrappyRules : GameRules
	{
		private static TrappyRules m_CurrentRules;

		[Header("Fields")]
		public Vector2Int FieldsSize = new Vector2Int(8,8);
		
		[Header("Timmers")]
		public int TimeForSoloWin = 1; //seconds
		public float BlockingMoveCooldownAfterPush = 0.45f;

		[Header("Traps")]
		public int MaxTrapCount = 3;
		public float TimeForPlaceTrap = 5; // Must be higher then Trap activation time for player;
		public int GlobalTrapCount = 10;

		[Header("Players")]
		public int PushTileNumber = 2; // distance for pushing balloon
		public bool CanRespawnPlayerAfterDie = false;

		[Header("Scoring")]
		public int PointsForBalloon = 5;
		public int PointsForBlowing = 1;

		[Header("Tutorial")]
		public float PushingTutorialDelay = 8;
		public float MovingTutorialDuration = 10;

		[Header("Sabotage config")]
		public float RocketBlockingInputTime = 1.5f;
		public float MissileFollowDuration = 5;
		public float MissileSpeed = 0.5f;

		public static TrappyRules Instance
		{
			get
			{
				if(m_CurrentRules == null)
				{
					// On first access one of the two contexts must be in the scene; after that the
					// cached rules are returned until the static field reads null again.
					TrappySceneContext ctx = FindObjectOfType<TrappySceneContext>();
					m_CurrentRules = ctx == null ? FindObjectOfType<TrappyClientSceneContext>().TrappyRules : ctx.TrappyRules;
				}
				return m_CurrentRules;
			}
		}
	}
}
