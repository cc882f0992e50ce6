/*
 * Serializable settings for one hint: an optional title, body text, an optional sound, screen
 * position, animation, blur, on-screen time and whether the text is localized.
 */
namespace Frantics.UI
{
    using UnityEngine;

    [System.Serializable]
    public class HintSetup
    {
        public enum HintPosition
        {
            CENTER,
            TOP_CENTER,
            BOTTOM_CENTER
        }
        [Tooltip("Header/title of hint. Keep blank to hide title box")]
        public string titleText;
        public string hintText;
        public bool playSound;
        public AudioList.Sounds soundId;
        public HintPosition hintPosition = HintPosition.TOP_CENTER;
        public bool animated = true;
        public float stayOnScreenTime = -1;
        public bool blurEnabled = true;
        public bool ShouldLocalize = true;

        /// <summary>
        /// Null and empty titleText both count as no title; a title of only spaces still counts as
        /// a title.
        /// </summary>
        public bool HasTitle
        {
            get
            {
                return !string.IsNullOrEmpty(titleText);
            }
        }
    }
}
