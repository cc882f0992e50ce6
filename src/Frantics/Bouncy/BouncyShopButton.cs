/*
 * Shop item button that shows an item sprite and a price and toggles a selection highlight.
 * Initialise fills in the image and price text and hides the highlight; SetSelected shows or hides
 * it later.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Bouncy
{
    [RequireComponent(typeof(Button))]
    public class BouncyShopButton : MonoBehaviour
    {
        [SerializeField]
        private Text m_PriceText;
        [SerializeField]
        private Image m_ItemImage;
        [SerializeField]
        private Image m_SelectedImage;
        private Button m_UIButton;

        public Button UIButton
        {
            get
            {
                // RequireComponent ensures a Button exists, so the lazy lookup finds one on first
                // access.
                if (m_UIButton == null)
                {
                    m_UIButton = GetComponent<Button>();
                }

                return m_UIButton;
            }
        }

        public void Initialise(Sprite itemSprite, int price)
        {
            AtlasLoader.SetImageToSpriteFromAtlas(m_ItemImage, itemSprite);
            m_PriceText.text = "" + price;
            m_SelectedImage.enabled = false;
        }

        public void SetSelected(bool selected)
        {
            m_SelectedImage.enabled = selected;
        }
    }
}
