/*
 * Menu button for one game pack. Init stores the pack's GameSelection, fills the preview images
 * from the given sprites, and sets the title. TintBorder colors the border only when one is
 * assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LansaRex.UI;
using TMPro;

namespace Frantics
{
	public class SelGamePackButton : SelMenuButton
	{
		[SerializeField]
		protected List<Image> m_PreviewImages;
		[SerializeField]
		protected TMP_Text m_TitleText = null;
		[SerializeField]
		private Image m_BorderImage = null;

		public GameSelection GamePack { get; private set; }

		public void Init(List<Sprite> previewSprites, GameSelection gameSelection)
		{
			GamePack = gameSelection;

			// Fills min(image slots, sprites) slots; with 4 slots and 2 sprites, the last two
			// images are left untouched.
			for (int i = 0; i < m_PreviewImages.Count; ++i)
			{
				if (i >= previewSprites.Count)
					break;
				AtlasLoader.SetImageToSpriteFromAtlas(m_PreviewImages[i], previewSprites[i]);
			}

			m_TitleText.SetNapText(GamePack.LocalizedTitle);
		}

		public void TintBorder(Color tint)
		{
			if (m_BorderImage != null)
			{
				m_BorderImage.color = tint;
			}
		}
	}
}
