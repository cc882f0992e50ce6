using System.Collections;
using Frantics;
using Frantics.UI;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>Widget templates that need values a plain fill can't give them.</summary>
    public static class Widgets
    {
        private static readonly string[] s_ButtonInfos = { "m_TriangleInfo", "m_SelectInfo", "m_CircleInfo", "m_SquareInfo", "m_CrossInfo", "m_L1Info", "m_R1Info" };

        /// <summary>The bar of pad shortcuts: its first child holds one faded-or-not hint (a canvas group with a label) per pad button.</summary>
        public static UIButtonsAvailable ButtonsAvailable()
        {
            UIButtonsAvailable buttons = SceneKit.Template<UIButtonsAvailable>();
            Transform bar = SceneKit.Make("Buttons", buttons.transform).transform;
            foreach (string field in s_ButtonInfos)
            {
                GameObject info = SceneKit.Ui<CanvasGroup>(field.Substring(2), bar).gameObject;
                SceneKit.Make("Text", info.transform).AddComponent<TMPro.TextMeshProUGUI>();
                buttons.Set(field, info);
            }
            return buttons.Fill();
        }

        /// <summary>A player's avatar widget, whose hearts panel holds the heart template (an animator in the layout, with its two halves).</summary>
        public static PlayerAvatarWidget AvatarWidget()
        {
            PlayerAvatarWidget widget = SceneKit.Template<PlayerAvatarWidget>();
            RectTransform hearts = SceneKit.Ui<RectTransform>("HeartsPanel", widget.transform);
            Animator heart = SceneKit.Ui<Animator>("Heart", hearts);
            heart.gameObject.AddComponent<UnityEngine.UI.LayoutElement>();
            SceneKit.Ui<UnityEngine.UI.Image>("Left", heart.transform);
            SceneKit.Ui<UnityEngine.UI.Image>("Right", heart.transform);
            heart.gameObject.SetActive(false);
            widget.Set("m_HeartsPanel", hearts).Set("m_HeartAnimatorTemplate", heart);
            return widget.Fill();
        }

        /// <summary>The hint banner, with one slide (appear below the screen edge, show, hide) that every hint position falls back to.</summary>
        public static UIServerMessageWidget MessageWidget()
        {
            UIServerMessageWidget widget = SceneKit.Prefab<UIServerMessageWidget>();
            object slide = SceneKit.AddEntry(widget, "m_Animations");
            slide.Set("YAppear", -200f).Set("YVisible", 0f).Set("YHide", -200f);
            return widget;
        }
    }
}
