// Stand-in for TextMesh Pro's TMP_InputField (TMPro): an editable text field. A click opens the phone's on-screen keyboard
// (TouchScreenKeyboard); while it is open, what is typed on it becomes the field's text, and each change raises onValueChanged; text set
// in code goes to the open keyboard too.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        /// <summary>The on-screen keyboard while the field is being edited on a touch device.</summary>
        protected TouchScreenKeyboard m_Keyboard;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        protected TMP_FontAsset m_GlobalFontAsset;

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                if (m_Keyboard != null)
                {
                    m_Keyboard.text = m_Text;
                }
            }
        }

        /// <summary>The most characters the field takes (0: no limit).</summary>
        public int characterLimit { get; set; }

        public TMP_FontAsset fontAsset
        {
            get { return m_GlobalFontAsset; }
            set { m_GlobalFontAsset = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_Keyboard = TouchScreenKeyboard.Open(m_Text);
            }
        }

        /// <summary>Takes what the open keyboard holds (cut to the character limit) as the text.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Keyboard == null)
            {
                return;
            }

            string typed = characterLimit > 0 && m_Keyboard.text.Length > characterLimit ? m_Keyboard.text.Substring(0, characterLimit) : m_Keyboard.text;
            if (typed != m_Text)
            {
                m_Text = typed;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
