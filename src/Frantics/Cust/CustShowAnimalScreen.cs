/*
 * Shows the local player's animal sticker with wobble animations. After a fixed pause it moves on
 * to the name screen.
 */
using Frantics.Avatars;
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Cust
{
    public class CustShowAnimalScreen : MonoBehaviour, ICustClientScreen
    {
        [SerializeField]
        private bool m_IsNavigatable;

        [SerializeField]
        private Animator m_AnimalAnimator;
        [SerializeField]
        private Image m_AnimalImage;
        [SerializeField]
        private Animator m_StateTextAnimator;

        /// <summary>
        /// Seconds the animal is shown before the name screen is requested.
        /// </summary>
        [SerializeField]
        private float m_ScreenShowDuration = 3.0f;

        [SerializeField]
        private bool m_ShowAvatarWidget;
        [SerializeField]
        private RectTransform m_WidgetPosition;

        public int ScreenIdx { get; set; }

        public CustScreenManager ScreenManager { get; set; }

        public bool IsNavigatable { get { return m_IsNavigatable; } }

        public bool ShowAvatarWidget
        {
            get { return m_ShowAvatarWidget; }
        }

        public RectTransform WidgetPosition
        {
            get { return m_WidgetPosition; }
        }

        public void EnableScreen(bool enable)
        {
            this.gameObject.SetActive(enable);
            if(enable)
            {
                ScreenManager.AvatarWidget.UpdateRingAvatar(-1);
                // Without local data or a known avatar id, the image keeps its previous sprite,
                // but the animations and the timer still run.
                if (PlayerData.LocalData != null)
                {
                    AvatarInfo animalInfo = AvatarDistributor.Instance.GetAvatarFromId(PlayerData.LocalData.AvatarId);
                    if (animalInfo != null)
                    {
                        AtlasLoader.SetImageToSpriteFromAtlas(m_AnimalImage, animalInfo.AvatarAnimalSticker);
                    }
                }

                m_AnimalAnimator.Play("SingleWobble");
                m_StateTextAnimator.Play("Wobble");

                // After m_ScreenShowDuration seconds (3 by default) the name screen is requested.
                // ShowScreen itself postpones it further if a photo delay is still running.
                this.StartDelayedAction(() => { ScreenManager.ShowScreen<CustNameScreen>(); }, m_ScreenShowDuration);
            }
        }
    }
}
