/*
 * Adds a respawn UI state with no update callback. Entering it shows the message text with a
 * localized string, and leaving it hides the text again.
 */
using UnityEngine;
using TMPro;
using Frantics.UIClient;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Flap
{
	public class FlapClientUI : UIClientGameSpecific
	{
		[SerializeField]
		private TMP_Text m_MessageText;

		protected override void Awake()
		{
			base.Awake();

			CreateState(FlapClientState.EClientUIState.RESPAWN_STATE, null, OnEnterRespawnState, OnExitRespawnState);
		}

		private void OnEnterRespawnState(FSMState from)
		{
			m_MessageText.gameObject.SetActive(true);
			m_MessageText.SetNapText("SECRET_C_AnimalResponse".NapLocalized());
		}

		private void OnExitRespawnState(FSMState to)
		{
			m_MessageText.gameObject.SetActive(false);
		}
	}
}
