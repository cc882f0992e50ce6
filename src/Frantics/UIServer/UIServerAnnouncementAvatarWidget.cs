/// <summary>
/// UI Server announcement avatar widget.
/// This is a small avatar widget that can be shown in the announcement drawer.
/// The avatar consist of a profile picture with a ring around it.
/// But the idea is that we only have 1 widget that we enable/disable and change the texture/imgs.
/// 
/// Dependencies: - UIServerAnnouncement. Which handles what is being displayed.
/// 
/// Add's functionallity to:
/// - UIServerAnnouncement
/// </summary>

namespace Frantics.UIServer
{
    using UnityEngine;
    using UnityEngine.UI;
    using Frantics.Core;

    public class UIServerAnnouncementAvatarWidget : MonoBehaviour
    {
        [SerializeField] RawImage m_PhotoImg;
        [SerializeField] Image m_AnimalImg;
        [SerializeField] Image[] m_RingImages;

        /// <summary>
        /// Reuses this single widget for every player: it enables itself and overwrites photo,
        /// animal sticker and ring colour each call.
        /// </summary>
        public void ShowWidget(PlayerData playerData)
        {
            gameObject.SetActive(true);

            // Set photo
            if (m_PhotoImg)
            {
                m_PhotoImg.texture = playerData.AvatarPhoto;
            }

            // Set animal. It is found in the common atlas, and set by name. it can be null then nothing should be displayed.
            if (m_AnimalImg)
            {
                // A null sticker is expected and should leave nothing displayed.
                m_AnimalImg.SetImageToSpriteFromAtlas(playerData.Avatar.TextMessageAnimalSticker);
            }

            // Set ring color.
            foreach (var ringImg in m_RingImages)
            {
                ringImg.color = playerData.UIColor;
            }
        }
    } 
}
