/*
 * A button that shows one player's name, colour tint and avatar widget, used for picking a target.
 * Assigning PlayerData rebuilds this content. Clicking sets an animator Clicked flag and raises
 * OnClicked, and later clicks are ignored while that flag reads true. IsDisabled tints every child
 * graphic and toggles the button's interactability.
 */
using Frantics.Core;

using GalvoNor;

using System;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    [RequireComponent(typeof(Button))]
    public class TargetAvatarButton : BaseGameObject
    {
        public event Action<TargetAvatarButton> OnClicked;
    
        [SerializeField]
        private GameObject m_PlayerAvatarWidgetPrefab;
        [SerializeField]
        private Image m_Panel;
        [SerializeField]
        private GameObject m_Glow;
        [SerializeField]
        private TextMeshProUGUI m_NameText;
        [SerializeField]
        private Color m_DisabledColor = Color.gray;
        [SerializeField]
        private Image[] m_ImageToTint;

        private Button m_UIButton;
        private PlayerData m_PlayerData;
        private Animator m_Animator;
    
        private UIPlayerAvatarWidget_Client m_ClientWidget;

        public Button UIButton
        {
            get
            {
                if (m_UIButton == null)
                {
                    m_UIButton = GetComponent<Button>();
                }
                return m_UIButton;
            }
        }

        public PlayerData PlayerData
        {
            get
            {
                return m_PlayerData;
            }
            set
            {
                m_PlayerData = value;
                UpdateUI();
            }
        }

        public bool IsClicked
        {
            get
            {
                // The click state lives only in this animator parameter; no field mirrors it.
                return CachedAnimator.GetBool("Clicked");
            }
            set
            {
                // When the animator is not active and enabled, the value is not written.
                if (CachedAnimator.isActiveAndEnabled) // to avaoid null pointer exceptions on screen loading
                {
                    CachedAnimator.SetBool("Clicked", value);
                }
            }
        }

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

        public bool IsDisabled
        {
            set
            {
                // Each call multiplies the current colour of every Graphic on this object and its
                // children. True multiplies by the disabled colour, so with the default gray a
                // white element becomes (0.5, 0.5, 0.5, 1). False multiplies by white, which
                // leaves colours as they are.
                foreach (var graphicElement in GetComponentsInChildren<Graphic>())
                {
                    graphicElement.color *= value ? m_DisabledColor : Color.white;
                }
                UIButton.interactable = !value;
            }
        }

        private void UpdateUI()
        {
            m_NameText.SetNapText(PlayerData.PlayerName.NapEnglishRTLNameFixed());
        
            for (int i = 0; i < m_ImageToTint.Length; i++)
            {
                m_ImageToTint[i].color = PlayerData.AvatarColor;
            }
        
            // Each PlayerData assignment instantiates another widget as a child of this button,
            // scaled to 0.55 and centred.
            GameObject AvatarWidget = Instantiate(m_PlayerAvatarWidgetPrefab);
            float scale = 0.55f;
            AvatarWidget.transform.localScale = Vector3.one * scale;
            // Passing false keeps the widget's local values instead of its world position, so the
            // 0.55 scale holds under this parent.
            AvatarWidget.transform.SetParent(transform, false);
            AvatarWidget.transform.localPosition = Vector3.zero;
            AvatarWidget.SetActive(true);
            m_ClientWidget = AvatarWidget.GetComponent<UIPlayerAvatarWidget_Client>();
        
            PlayerData _data = PlayerData;
            if (_data != null)
            {
                m_ClientWidget.Player = _data;
            }
            else
            {
                D.CoreError("No player data set", null);
            }
        }

        public void OnClick()
        {
            // Clicks are ignored while the animator's Clicked flag is set. The flag is set before
            // OnClicked is raised, so handlers see IsClicked as true.
            if (IsClicked)
            {
                return;
            }

            IsClicked = true;
            OnClicked(this);
        }
    }
}
