using System.Collections;
using System.Collections.Generic;
using Frantics.Avatars;
using GalvoNor;
using UnityEngine;

namespace Frantics.Core
{
	/// <summary>
	/// The level's result on the TV: each player's avatar stands in a row (placed by the result
	/// screen rules for three or four players), the winners cheer and the others sulk. The
	/// scene's UIServerGeneric shows it at the end of the level.
	/// </summary>
	public class ServerResultScreen : BaseGameObject, ISceneContextInjector
	{
		#region Events

		/// <summary>
		/// Raised once the players' avatars stand on the result screen, so a level can put its own
		/// players and props away.
		/// </summary>
		public class PlayersSpawned : KNBaseEvent
		{
		}

		#endregion // Events

		#region Variables

		[SerializeField]
		private ResultScreenRules m_Rules = null;

		[SerializeField]
		private Transform m_AvatarsRoot = null;

		[SerializeField]
		private float m_AvatarSpacing = 2f;

		[SerializeField]
		private float m_ShowDuration = 3f;

		[SerializeField]
		private string m_WinTrigger = "Win";

		[SerializeField]
		private string m_LoseTrigger = "Lose";

		private List<PlayerAvatarView> m_Avatars = new List<PlayerAvatarView>();
		private bool m_IsShowing;

		#endregion // Variables

		#region Getters/Setters

		public ServerSceneContext SceneContext { get; set; }

		public bool IsShowing { get { return m_IsShowing; } }

		public List<PlayerAvatarView> Avatars { get { return m_Avatars; } }

		#endregion // Getters/Setters

		#region Unity

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
		}

		#endregion // Unity

		#region Results

		/// <summary>
		/// Puts the players' avatars in a row, plays the winners' and losers' animations with a
		/// random offset, and stays for the show duration. A winner is a player who got crowns
		/// in this level.
		/// </summary>
		public IEnumerator ShowResults(List<PlayerData> players)
		{
			HideResults();
			m_IsShowing = true;

			Transform root = m_AvatarsRoot != null ? m_AvatarsRoot : cachedTransform;
			float[] positions = null;
			if (m_Rules != null)
			{
				positions = players.Count <= 3 ? m_Rules.ThreePlayer_Animal_LocalX : m_Rules.FourPlayer_Animal_LocalX;
			}

			float offsetMin = m_Rules != null ? m_Rules.AnimalsAnimsOffsetsMin : 0.25f;
			float offsetMax = m_Rules != null ? m_Rules.AnimalsAnimsOffsetsMax : 0.75f;

			for (int i = 0; i < players.Count; i++)
			{
				PlayerData player = players[i];
				PlayerAvatarView avatar = PlayerAvatarFactory.Instance.InstantiatePlayerAvatar(player.Guid, root);
				if (avatar == null)
				{
					continue;
				}

				// Without a position in the rules the row is centred, spaced evenly.
				float x = positions != null && i < positions.Length ? positions[i] : (i - (players.Count - 1) * 0.5f) * m_AvatarSpacing;
				avatar.transform.localPosition = new Vector3(x, 0f, 0f);
				avatar.transform.localRotation = Quaternion.identity;

				bool isWinner = player.CrownsInLastLevel > 0;
				avatar.TriggerAnimation(isWinner ? m_WinTrigger : m_LoseTrigger, Random.Range(offsetMin, offsetMax));
				m_Avatars.Add(avatar);
			}

			D.UILog("ServerResultScreen: " + m_Avatars.Count + " players on the result screen");
			KNEvents.Instance.Raise(new PlayersSpawned());

			yield return new WaitForSeconds(m_ShowDuration);
		}

		public void HideResults()
		{
			foreach (PlayerAvatarView avatar in m_Avatars)
			{
				if (avatar != null)
				{
					Destroy(avatar.gameObject);
				}
			}

			m_Avatars.Clear();
			m_IsShowing = false;
		}

		#endregion // Results
	}
}
