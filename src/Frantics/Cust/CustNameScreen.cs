/*
 * Name entry screen. It loads the stored name into a touch-keyboard input field and strips
 * characters that the field's font and its fallbacks can't render. It keeps a characters-left
 * counter up to date and passes the trimmed name to the screen manager on continue. The field's
 * done event triggers ClickedContinue only while this component is enabled.
 */
using System.Linq;
using Frantics.Core;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Frantics.Cust
{
	public class CustNameScreen : MonoBehaviour, ICustClientScreen
	{
		#region Properties

		[SerializeField]
		private bool m_IsNavigatable;

		[SerializeField]
		private TouchKeyboardTMPInputField m_NameInputField;

		[SerializeField]
		private RectTransform m_FeedbackMarker;

		[SerializeField]
		private Button m_ContinueButton;
		
		[SerializeField]
		private TMP_Text m_CharsLeftText;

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

#region Unity Functions

		private void OnEnable()
		{
			m_NameInputField.OnDoneEvent.AddListener(ClickedContinue);
		}
		
		private void OnDisable()
		{
			m_NameInputField.OnDoneEvent.RemoveListener(ClickedContinue);
		}
		#endregion
		
		public void EnableScreen(bool enable)
		{
			this.gameObject.SetActive(enable);
			if ( enable )
			{
				ScreenManager.AvatarWidget.UpdateRingAvatar(PlayerData.LocalData.AvatarId);
				m_ContinueButton.gameObject.SetActive(true);
				m_NameInputField.SetNapText(CustClientPlayerStorage.Instance != null ? CustClientPlayerStorage.Instance.PlayerName : string.Empty);
				// Continue is enabled only when the name has a non-whitespace character.
				m_ContinueButton.interactable = m_NameInputField.text.Trim().Length > 0;
				UpdateCharsLeft();
			}
		}

		public void OnChangedName(string newName)
		{
			string trimmedName = m_NameInputField.text.Trim();

			// Input made only of whitespace is cleared; for example, "   " becomes "".
			if ( trimmedName.Length == 0 && m_NameInputField.text.Length > 0 )
			{
				m_NameInputField.SetNapText(string.Empty);
			}
			
			trimmedName = string.Empty;
			
			// Builds a filtered copy that drops every character missing from both the main font
			// and all of its fallback fonts.
			for ( int i = 0; i < m_NameInputField.text.Length; ++i )
			{
				char c = m_NameInputField.text[i];
				
				bool hasChar = m_NameInputField.fontAsset.HasCharacter( c );
				hasChar |= m_NameInputField.fontAsset.fallbackFontAssets.Any( x => x.HasCharacter( c ) );
				if ( hasChar )
				{
					trimmedName += c;
				}
			}
			
			// The field is rewritten only when a character was dropped.
			if ( trimmedName.Length != m_NameInputField.text.Length )
			{
				m_NameInputField.SetNapText(trimmedName);
			}
			
			// Spaces around other characters still count here; ClickedContinue trims them.
			m_ContinueButton.interactable = m_NameInputField.text.Length > 0;
			
			UpdateCharsLeft();
		}

		public void ClickedContinue()
		{
			// Trims before the empty check; for example, "  Bo " is submitted as "Bo".
			m_NameInputField.SetNapText(m_NameInputField.text.Trim());
			if ( m_NameInputField.text.Length == 0 ) // If no name no going anywhere
			{
				return;
			}
			// Hidden to prevent a double submit; EnableScreen shows it again.
			m_ContinueButton.gameObject.SetActive(false);
			AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
			ScreenManager.SetName(m_NameInputField.text);
		}
		
		private void UpdateCharsLeft()
		{
			// Example: a characterLimit of 12 with the text "Bo" shows 10.
			int charsLeft = m_NameInputField.characterLimit - m_NameInputField.text.Length;

			m_CharsLeftText.SetNapText(charsLeft.ToString());
		}
	}
}
