// Stand-in for TextMesh Pro's TMP_Text (TMPro): the base of TMP text components; a holder that keeps its text, font,
// material and layout values (colour and rect come from the UI Graphic). Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected TMP_FontAsset m_fontAsset;

        [SerializeField]
        protected Material m_sharedMaterial;

        [SerializeField]
        protected float m_fontSize = 36f;

        [SerializeField]
        protected float m_fontSizeMax = 72f;

        [SerializeField]
        protected float m_characterSpacing;

        [SerializeField]
        protected float m_lineSpacing;

        [SerializeField]
        protected bool m_isRightToLeft;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                string text = value ?? string.Empty;
                if (text != m_text)
                {
                    m_text = text;
                    SetVerticesDirty();
                }
            }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        /// <summary>The material the text is drawn with (shared with every text using it).</summary>
        public virtual Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set { m_sharedMaterial = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        /// <summary>Upper size limit of auto-sizing.</summary>
        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; }
        }

        public float characterSpacing
        {
            get { return m_characterSpacing; }
            set { m_characterSpacing = value; }
        }

        public float lineSpacing
        {
            get { return m_lineSpacing; }
            set { m_lineSpacing = value; }
        }

        public bool isRightToLeftText
        {
            get { return m_isRightToLeft; }
            set { m_isRightToLeft = value; }
        }
    }
}
