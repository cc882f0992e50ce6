// Stand-in for the engine's Image (UnityEngine.UI): keeps sprite, override sprite, type, fill settings and aspect flag; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        [SerializeField]
        private Sprite m_Sprite;

        private Sprite m_OverrideSprite;

        [SerializeField]
        private Type m_Type = Type.Simple;

        [SerializeField]
        private float m_FillAmount = 1.0f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                {
                    return;
                }
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>The sprite shown: the override when one is set, else sprite.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set
            {
                if (m_OverrideSprite == value)
                {
                    return;
                }
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; SetVerticesDirty(); }
        }

        /// <summary>Clamped to 0..1 as the engine does.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                {
                    return;
                }
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }

        /// <summary>Sprites carry no pixel size in the stand-in, so the rectangle keeps its size; layout listeners are told.</summary>
        public override void SetNativeSize()
        {
            SetAllDirty();
        }
    }
}
