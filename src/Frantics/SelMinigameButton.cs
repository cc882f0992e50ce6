/*
 * Button for one minigame. Assigning Minigame looks up the game's loading definition by level name
 * and fills in the screenshot, icon, border color and localized title. The visuals change only
 * when Minigame is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

using TMPro;

namespace Frantics
{
	public class SelMinigameButton : SelMenuButton
	{

		MiniGame m_Minigame;
		public MiniGame Minigame
		{
			get
			{
				return m_Minigame;
			}
			set
			{
				m_Minigame = value;

				MinigameLoadingDefinition def = MinigameLoadingDefinitionsManager.Instance.GetDefinition(m_Minigame.levelName);

				AtlasLoader.SetImageToSpriteFromAtlas(m_PreviewImg, def.MenuScreenshot);
				AtlasLoader.SetImageToSpriteFromAtlas(m_IconImg, def.ServerGameIcon);

				m_BorderImg.color = m_Minigame.UIColor;
				m_TitleText.SetNapText(m_Minigame.displayName.NapLocalized());
			}
		}

		[SerializeField]
		protected Image m_PreviewImg = null;
		[SerializeField]
		protected TMP_Text m_TitleText = null;
		[SerializeField]
		protected Image m_IconImg = null;
		[SerializeField]
		private Image m_BorderImg = null;

	}
}
