/*
 * Sets the localized label and, when given, the icon of one instruction row; HowToPlayPanelUI
 * instantiates these rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GalvoNor;

namespace Frantics.UI
{
    public class InputInstructionUI : BaseGameObject
    {
        [SerializeField]
        private Image m_ChangeableImage;
        [SerializeField]
        private TextMeshProUGUI m_InstructionsLabel;

        // Use this when you want to change the text/graphics on this object
        public void SetInstructions(string labelLocalizationKey, Sprite customSprite)
        {
            m_InstructionsLabel.SetNapText(labelLocalizationKey.NapLocalized());
            // The image keeps its prefab sprite when no sprite is passed or no image is assigned.
            if (customSprite != null && m_ChangeableImage != null)
                AtlasLoader.SetImageToSpriteFromAtlas(m_ChangeableImage, customSprite);
        }
    }
}
