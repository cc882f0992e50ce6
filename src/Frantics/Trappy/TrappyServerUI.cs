/*
 * Server-side Trappy UI that shows the remaining traps as one icon per trap. UpdateTrapCount
 * rebuilds the icons from the game state's TrapsLeftCount, and does so only when the rules allow
 * respawning after death.
 */
using UnityEngine;
using UnityEngine.UI;
using Frantics.Core;
using TMPro;
using DG.Tweening;
using Frantics.UIServer;

namespace Frantics.Trappy
{
	public class TrappyServerUI : UIServerGameSpecific, ITrappySceneContextInjector
	{
		[SerializeField] private Text m_TrapCountText;
		[SerializeField] private Transform m_TrapCountPanel;
		[SerializeField] private GameObject m_TrapCountPrefab;
		[SerializeField] private RawImage m_MinimapRawImg;

		public TrappySceneContext Trappy { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			m_TrapCountText.transform.parent.gameObject.SetActive(false);
		}

		public void UpdateTrapCount()
		{
			if(Trappy.TrappyRules.CanRespawnPlayerAfterDie == false)
			{
				return;
			}

			// Destroy takes effect at the end of the frame, so the old icons sit beside the new
			// ones until then.
			foreach(var image in m_TrapCountPanel.GetComponentsInChildren<Image>())
			{
				Destroy(image.gameObject);
			}

			for(int i = 0; i < Trappy.TrappyGameState.TrapsLeftCount; i++)
			{
				GameObject trapCountInstance = Instantiate(m_TrapCountPrefab, m_TrapCountPanel, false);
				trapCountInstance.SetActive(true);
			}
		}

		public void HideTrapCount()
		{
			m_TrapCountPanel.gameObject.SetActive(false);
		}
	}
}
