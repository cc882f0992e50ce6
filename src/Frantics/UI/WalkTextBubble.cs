using Frantics.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Frantics.UI
{
    /// <summary>
    /// Speech bubble that shows text and an optional image, and can shake its rotation once on
    /// start.
    /// </summary>
    public class WalkTextBubble : MonoBehaviour
    {
        [SerializeField]
        [Header("Image")]
        Image m_Image;

        [SerializeField]
        [Header("Shake settings")]
        bool m_ShakeOnAwake = true;
        [SerializeField]
        float m_Duration = 0.5f;
        [SerializeField]
        float m_Strength = 90f;
        [SerializeField]
        int m_Vibrato = 10;
        [SerializeField]
        float m_Randomness = 50;
        [SerializeField]
        bool m_FadeOut = true;

        private void Start()
        {
            // The shake runs in Start despite the flag name, so it plays once when the object
            // first becomes active, not on Awake.
            if (m_ShakeOnAwake)
                GetComponent<RectTransform>().DOShakeRotation(m_Duration, m_Strength, m_Vibrato, m_Randomness, m_FadeOut);
        }

        /// <summary>
        /// Enable controls visibility separately, so a null sprite can still leave the image object
        /// shown.
        /// </summary>
        public void SetImage(Sprite sprite = null, bool enable = true)
        {
            m_Image.SetImageToSpriteFromAtlas(sprite);
            m_Image.gameObject.SetActive(enable);
        }

        public void SetText(string text = "")
        {
            // Looks up the first TMP_Text in children on every call, shown or not (Secret fills the
            // bubble before its dialogue shows); the bubble needs one under it or this throws.
            var textComponent = GetComponentInChildren<TMP_Text>(true);
            textComponent.SetNapText(text);
        }
    }
}
