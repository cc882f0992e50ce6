/*
 * Lets the player pick an animal avatar. CreateAvatarButtons clones one button per distributor
 * avatar, and UpdateSelectableAvatars locks the avatars claimed by other players. ClickedAnimal
 * hands the pick to the screen manager and swaps the picker for a connection text.
 * ChosenAvatarResponse then either moves the flow on or restores the picker. m_WaitingForResponse
 * blocks further clicks and decides whether a response is handled at all.
 */
using System.Collections.Generic;
using System.Linq;
using Frantics.Avatars;
using Frantics.Core;
using Frantics.UIClient;
using UnityEngine;
using TMPro;

namespace Frantics.Cust
{
	public class CustGetAnimalScreen : MonoBehaviour, ICustClientScreen
	{
		#region Properties

		[SerializeField]
		private bool m_IsNavigatable;

		[SerializeField]
		private GameObject m_SelectAnimalButtonTemplate;

		[SerializeField]
		private RectTransform m_SelectAnimalsPanel;

		[SerializeField]
		private TMP_Text m_ConnectionToServerText;

		/// <summary>
		/// Starts empty, so nothing counts as claimed before the first update.
		/// </summary>
		private byte[] m_ClaimedAvatarIds = new byte[]{};
		private List<CustSelectAnimalButton> m_SelectAnimalButtons = new List<CustSelectAnimalButton>();
		private bool m_WaitingForResponse = false;
		
		[SerializeField]
		private bool m_ShowAvatarWidget;

		[SerializeField]
		private RectTransform m_WidgetPosition;

		public int ScreenIdx { get; set; }
		public CustScreenManager ScreenManager { get; set; }

		public bool IsNavigatable { get { return m_IsNavigatable; } }
		public bool ShowAvatarWidget { get { return m_ShowAvatarWidget; } }
		public RectTransform WidgetPosition { get { return m_WidgetPosition; } }

#endregion

		public void UpdateSelectableAvatars(byte[] claimedAvatarIds)
		{
			D.GameLog("UpdateSelectableAnimals - claimedAvatarIds: " + (claimedAvatarIds != null ? string.Join(", ",claimedAvatarIds.Select(b => b.ToString()).ToArray()) : "NULL"));

			// A null list is treated as no claims at all.
			if ( claimedAvatarIds == null )
			{
				claimedAvatarIds = new byte[]{};
			}
			m_ClaimedAvatarIds = claimedAvatarIds;
			// Button position i is matched against avatar ID i. Example: with claims {2} and a
			// local AvatarId of 2, button 2 stays clickable; with a local AvatarId of 1, button 2
			// is locked.
			for ( byte i = 0; i < m_SelectAnimalButtons.Count; i++ )
			{
				bool claimedByAnotherPlayer = claimedAvatarIds.ToList().Contains(i);
				bool claimedByMe = ( PlayerData.LocalData != null ? PlayerData.LocalData.AvatarId == i : false );
				
				m_SelectAnimalButtons[i].IsInteractable = !claimedByAnotherPlayer || claimedByMe; // Can Click if Not Claimed or You Claimed it
			}
		}
		
		public void EnableScreen(bool enable)
		{
			D.GameLog("EnableScreen - enable: " + enable);
			this.gameObject.SetActive(enable);
			if ( enable )
			{
				ScreenManager.AvatarWidget.UpdateRingAvatar(-1);
				m_SelectAnimalsPanel.gameObject.SetActive(true);
				m_ConnectionToServerText.gameObject.SetActive(false);
			}
		}

		public void ClickedAnimal(int idx)
		{
			if ( m_WaitingForResponse )
			{
				return;
			}

			// If New Animal then show waiting screen
			if ( PlayerData.LocalData.AvatarId != idx )
			{
				m_WaitingForResponse = true;
			}
			
			ScreenManager.SelectedAvatar(idx);

			// The picker stays hidden until a valid response moves on or an invalid one brings it
			// back.
			m_SelectAnimalsPanel.gameObject.SetActive(false);
			m_ConnectionToServerText.gameObject.SetActive(true);

		}

		public void ChosenAvatarResponse(bool wasSelectionValid)
		{
			// Ignores responses while the screen is inactive or when no new pick is pending.
			if ( !this.gameObject.activeInHierarchy || !m_WaitingForResponse )
			{
				return;
			}
			D.GameLog("ChosenAvatarResponse - wasSelectionValid: " + wasSelectionValid + ", m_WaitingForResponse: " + m_WaitingForResponse + ", m_SelectedAnimals: " + string.Join(", ", m_ClaimedAvatarIds.Select(x => x.ToString()).ToArray()));

			Vibration.Vibrate(500, true);

			m_WaitingForResponse = false;
			// A valid pick hands over to the screen manager at once; a rejected one restores the
			// picker so the player can choose again.
			if ( wasSelectionValid )
			{
				// don't wait for Event
				ScreenManager.AnimalChosen();
			}
			else
			{
				m_SelectAnimalsPanel.gameObject.SetActive(true);
				m_ConnectionToServerText.gameObject.SetActive(false);
			}
		}

		public void CreateAvatarButtons()
		{
			foreach (AvatarInfo avatar in AvatarDistributor.Instance.Avatars)
			{
				// Each clone is parented beside the template, and the template itself is left in
				// place.
				GameObject obj = GameObject.Instantiate(m_SelectAnimalButtonTemplate, m_SelectAnimalButtonTemplate.transform.parent) as GameObject;
				obj.name = "SelectAnimalButton_" + avatar.AnimalType.ToString();
				obj.SetActive(true);
				CustSelectAnimalButton btn = obj.GetComponent<CustSelectAnimalButton>();
				// A foreach loop variable is fresh on each iteration in C#, so every lambda
				// captures its own avatar ID.
				btn.UIButton.onClick.AddListener(() => ClickedAnimal(avatar.AvatarID));
				btn.SetAvatar(avatar);
				m_SelectAnimalButtons.Add(btn);
			}
		}
	}
}
