/*
 * One selectable part card: SetPartInfo fills the preview sprite, the gift name and, when present,
 * the localized description and reports whether the shown name changed. Selection is stored as the
 * animator's "Clicked" bool, with the panel tinted in the local player's avatar color while
 * selected and white otherwise. OnClick selects the card once and notifies the OnClicked
 * subscriber with the panel itself.
 */
using Frantics.Core;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Hot
{
    public class HotPartPanel : MonoBehaviour
    {
        [SerializeField]
        private Image m_PreviewImage = null;
        [SerializeField]
        private TMP_Text m_NameText = null;
        [SerializeField]
        private TMP_Text m_DescriptionText = null;
        [SerializeField]
        private Image m_Panel = null;

        private Animator m_Animator = null;

        public event Action<HotPartPanel> OnClicked;

        /// <summary>
        /// Fetched on first use from this object, so an Animator must be on the same GameObject.
        /// </summary>
        private Animator CachedAnimator
        {
            get
            {
                if (m_Animator == null)
                {
                    m_Animator = GetComponent<Animator>();
                }
                return m_Animator;
            }
        }

        public bool IsClicked
        {
            // The animator parameter is the only record of the clicked state.
            get { return CachedAnimator.GetBool("Clicked"); }
            set
            {
                CachedAnimator.SetBool("Clicked", value);
                if (value)
                {
                    m_Panel.color = Frantics.Core.PlayerData.LocalData.AvatarColor;
                }
                else
                {
                    m_Panel.color = Color.white;
                }
            }
        }

        public string PartName { get; private set; }
        public string PartDescription { get; private set; }

        public bool SetPartInfo(HotRules.PartDefinition partDef, HotVehiclePartPosition pos)
        {
            string giftName = HotRules.Instance.GetPartGiftName(partDef, pos);

            m_PreviewImage.SetImageToSpriteFromAtlas(partDef.UISprite);

            if (m_NameText)
            {
                // Name and description fields are optional; the preview image is assumed present.
                m_NameText.SetNapText(giftName);
            }

            // With an empty description the previous text is left as it was.
            if (m_DescriptionText && !String.IsNullOrEmpty(partDef.Description))
            {
                m_DescriptionText.SetNapText(partDef.Description.NapLocalized());
            }

            // Only a replacement of an earlier non-empty name counts: null to "A" is false, "A" to
            // "B" is true, "A" to "A" is false.
            bool valueChanged = !String.IsNullOrEmpty(PartName) && PartName != giftName;
      
            PartName = giftName;
            PartDescription = partDef.Description;

            return valueChanged;
        }

        public void OnClick()
        {
            // Repeated clicks are ignored until something sets IsClicked back to false.
            if (IsClicked)
                return;

            IsClicked = true;

            // Requires at least one subscriber, since Invoke on an empty event throws.
            OnClicked.Invoke(this);
        }
    }
}
