/*
 * Keeps one avatar widget per player, in the order they were added under the layout group.
 * CreateScoreTables reconciles the widgets with a given list: it destroys widgets whose player is
 * missing and creates widgets for new players. Existing widgets keep their state, and repeating
 * the same list changes nothing.
 */
using System.Collections.Generic;
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UIServer
{
	[RequireComponent(typeof(CanvasGroup))]
	public class UIServerScoreTable : GalvoNor.BaseGameObject, ISceneContextInjector
	{
		private List<PlayerAvatarWidget> m_AvatarWidgets = new List<PlayerAvatarWidget>();

		[SerializeField]
		private GameObject m_AvatarWidgetPrefab = null;

		[SerializeField]
		private VerticalLayoutGroup m_LayoutGroup = null;

		public List<PlayerAvatarWidget> AvatarWidgets
		{
			get
			{
				return m_AvatarWidgets;
			}
		}

		public ServerSceneContext SceneContext { get; set; }

		protected override void Start()
		{
			base.Start();
			this.Inject(gameObject);
		}

		public void CreateScoreTables(List<PlayerData> players)
		{
			// Iterates over a copy because entries are removed from m_AvatarWidgets during the
			// loop. Example: widgets for A and B with the new list B, C: A is destroyed, B is kept
			// and C is appended.
			var avatarWidgetsToRemove = new List<PlayerAvatarWidget>(m_AvatarWidgets);

			avatarWidgetsToRemove.ForEach(w => 
			{
				if (!players.Contains(w.Player))
				{
					m_AvatarWidgets.Remove(w);
					Destroy(w.gameObject);
				}
			});

			for (int i = 0; i < players.Count; i++)
			{
				PlayerData player = players[i];

				// Players already shown are skipped, which also stops a duplicate in the list from
				// getting a second widget.
				if (m_AvatarWidgets.Exists(x => x.Player == player)) continue;

				GameObject go = Instantiate(m_AvatarWidgetPrefab, transform);
				var widget = go.GetComponent<PlayerAvatarWidget>();
				widget.WidgetScale = 0.82f;
				widget.Player = player;
				widget.ShowName = false;
				widget.ShowSabotages = true;

				widget.Mode = DisplayMode.Crowns;
				widget.AnimalMode = AnimalDisplayMode.ShownRotated;

				widget.ShouldUpdateScoreVisual = true;

				m_AvatarWidgets.Add(widget);
			}
		}
	}
}
