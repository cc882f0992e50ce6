// Stand-in for TextMesh Pro's TMP_InputField (TMPro): an editable text field; a holder of its text, font asset and
// the touch keyboard it opened (none is opened on the console host).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        /// <summary>The on-screen keyboard while the field is being edited on a touch device.</summary>
        protected TouchScreenKeyboard m_Keyboard;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        protected TMP_FontAsset m_GlobalFontAsset;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        /// <summary>The most characters the field takes (0: no limit).</summary>
        public int characterLimit { get; set; }

        public TMP_FontAsset fontAsset
        {
            get { return m_GlobalFontAsset; }
            set { m_GlobalFontAsset = value; }
        }
    }
}
