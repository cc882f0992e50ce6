/*
 * Shows one animal in the picker. It is tinted and marked unavailable when the animal can't be
 * picked.
 */
using Frantics.Avatars;
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Cust
{
    [RequireComponent(typeof(Button))]
    public class CustSelectAnimalButton : MonoBehaviour
    {
        [SerializeField]
        private Image m_AvatarImg;
        [SerializeField]
        private Image m_RingImg;
        [SerializeField]
        private Color m_DisabledColor;
        [SerializeField]
        private Image m_UnavailableImg;

        private Button m_UIButton;
        /// <summary>
        /// The Button is fetched once and cached; RequireComponent keeps one on the object.
        /// </summary>
        public Button UIButton { get {
                if (!m_UIButton)
                {
                    m_UIButton = GetComponent<Button>();
                }
                return m_UIButton;
            } }

        public bool IsInteractable
        {
            set
            {
                UIButton.interactable = value;
                m_AvatarImg.color = value ? Color.white : m_DisabledColor;
                // Colors multiply per channel, e.g. a UI color (1, 0.5, 0, 1) times a disabled
                // color (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0, 1).
                m_RingImg.color = PlayerData.LocalData.UIColor * (value ? Color.white : m_DisabledColor);

                m_UnavailableImg.gameObject.SetActive(!value);
            }
        }

        public void SetAvatar(AvatarInfo avatar)
        {
            AtlasLoader.SetImageToSpriteFromAtlas(m_AvatarImg, avatar.TextMessageAnimalSticker);
        }
    }
}
