/// <summary>
/// UI Server game title.
/// Shows the title of the game that is active, with badge sprit and background.
/// 
/// 
/// Add's functionallity to:
/// - UIServerGame
/// </summary>

namespace Frantics.UIServer {

    using LansaRex;
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;

    public class UIServerGameTitle : MonoBehaviour {

        [SerializeField] TextMeshProUGUI m_GameTitleText;
        [SerializeField] Image m_GameTitleBackgroundImage;
        [SerializeField] Image m_BadgeImage;

        public string GameTitleString
        {
            set
            {
                // The title is passed through HTMLCapitalized before display.
                m_GameTitleText.SetNapText(value.HTMLCapitalized(true));
            }
        }

        public Color GameTitleBackgroundColor
        {
            set
            {
                m_GameTitleBackgroundImage.color = value;
            }
        }

        public Sprite BadgeSprite
        {
            set
            {
                // The sprite is applied through the atlas helper, as for the other images on this
                // display.
                m_BadgeImage.SetImageToSpriteFromAtlas(value);
            }
        }
    }
}
