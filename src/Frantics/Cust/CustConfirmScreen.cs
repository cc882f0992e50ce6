/*
 * Confirmation screen of the customisation flow. It shows the ring avatar and the localized avatar
 * name, confirms the avatar and moves on to the shape screen, or jumps back to the animal, name or
 * photo screens for editing.
 */
using Frantics.Core;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;


namespace Frantics.Cust
{
	public class CustConfirmScreen : MonoBehaviour, ICustClientScreen
	{
		#region Properties

		[SerializeField]
		private bool m_IsNavigatable;

		[SerializeField]
		private TMP_Text m_NameText;

		[SerializeField]
		private Button m_ContinueButton;
		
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
		
		public void EnableScreen(bool enable)
		{
			this.gameObject.SetActive(enable);
			if ( enable )
			{
				// With no local player data, the ring avatar is not updated and keeps whatever it
				// showed before.
				if ( PlayerData.LocalData != null )
				{
					ScreenManager.AvatarWidget.UpdateRingAvatar(PlayerData.LocalData.AvatarId);
				}

				m_NameText.SetNapText(ScreenManager.AvatarName.NapLocalized().NapEnglishRTLNameFixed());
				// Shown again on each enable, because ClickedContinue hides it.
				m_ContinueButton.gameObject.SetActive(true);
			}
		}

		public void ClickedContinue()
		{
			ScreenManager.ConfirmAvatar();
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
			// Hidden after a click so continue can't be pressed twice; EnableScreen shows it
			// again.
			m_ContinueButton.gameObject.SetActive(false);
			ScreenManager.ShowScreen<CustShapeScreen>();
		}

		public void ClickedEditAnimal()
		{
			ScreenManager.ShowScreen<CustGetAnimalScreen>();
		}

		public void ClickedEditName()
		{
			ScreenManager.ShowScreen<CustNameScreen>();
		}

		public void ClickedEditPhoto()
		{
			ScreenManager.ShowScreen<CustTakePictureScreen>();
			// The camera check runs after the picture screen is shown.
			ScreenManager.CheckCameraAvailable();
		}
	}
}
