/*
 * A settings menu button tagged with a SettingType. Its toggle state lives in the Animator's
 * Toggled parameter. Toggling tints the panel with the local player's UI colour, or with the
 * disabled colour when off. Clicks and toggles both notify listeners through OnClicked and pass
 * the button, so a handler can branch on its Type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Frantics.Core;

namespace Frantics.UI
{
    public class ClientSettingsButton : MonoBehaviour
    {
        public enum SettingType
        {
            FLIP_GYRO_Y,
            DISCONNECT,
            LANDSCAPE_MODE,
            VIBRATIONS,
            ABOUT,
            HELP,
            CALIBRATION,
            INPUT_TYPE
        }

        [SerializeField]
        Animator m_ButtonAnimator;
        [SerializeField]
        Image m_ButtonPanel;
        [SerializeField]
        SettingType m_Type;
        [SerializeField]
        Color m_DisabledColor = Color.gray;

        public SettingType Type { get { return m_Type; } }

        public bool IsToggled {
            // Reads the Animator parameter back, so the toggle state is whatever SetToggle last
            // wrote there.
            get { return m_ButtonAnimator.GetBool("Toggled"); }
        }

        public void SetToggle(bool toggled, bool skipAnimation = false)
        {
            if (skipAnimation)
            {
                // Sets the SkipAnimation trigger together with the change when an instant switch
                // is requested.
                m_ButtonAnimator.SetTrigger("SkipAnimation");
            }
            m_ButtonAnimator.SetBool("Toggled", toggled);
            if (toggled)
            {
                // Falls back to white when no local player data exists.
                m_ButtonPanel.color = PlayerData.LocalData != null ? PlayerData.LocalData.UIColor : Color.white;
            }
            else
            {
                m_ButtonPanel.color = m_DisabledColor;
            }
        }

        public void OnClick()
        {
            if (OnClicked != null)
            {
                OnClicked(this);
            }
        }

        public void OnToggle(bool on)
        {
            // Updates the visuals before notifying, so listeners reading IsToggled see the new
            // state.
            SetToggle(on);
            if (OnClicked != null)
            {
                OnClicked(this);
            }
        }

        public event Action<ClientSettingsButton> OnClicked;
    }
}
