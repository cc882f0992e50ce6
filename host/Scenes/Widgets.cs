using System.Collections.Generic;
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

        /// <summary>The round score screen: a panel, the pointy hat, and a layout with one score-table slot per seat.</summary>
        public static Frantics.UIServer.UIRoundScoreScreen RoundScoreScreen()
        {
            var screen = SceneKit.Template<Frantics.UIServer.UIRoundScoreScreen>();
            var layout = SceneKit.Ui<UnityEngine.UI.VerticalLayoutGroup>("Layout", screen.transform);
            for (int i = 0; i < 8; i++)
            {
                SceneKit.Ui<RectTransform>("Slot" + i, layout.transform).localPosition = new Vector3(0f, -100f * i, 0f);
            }
            var rules = ScriptableObject.CreateInstance<Frantics.Core.ResultScreenRules>();
            rules.ThreePlayer_Animal_LocalX = new[] { -2f, 0f, 2f };
            rules.FourPlayer_Animal_LocalX = new[] { -3f, -1f, 1f, 3f };
            rules.ThreePlayer_AvatarWidget_ScreenX = new[] { 0.25f, 0.5f, 0.75f };
            rules.FourPlayer_AvatarWidget_ScreenX = new[] { 0.2f, 0.4f, 0.6f, 0.8f };
            rules.AvatarWidget_ScreenY = 0.5f;
            GameObject scoreText = UnityEngine.StandIn.Engine.CreatePrefab("TextScore");
            scoreText.AddComponent<TMPro.TextMeshProUGUI>();
            var pointyHat = SceneKit.Ui<UnityEngine.UI.Image>("PointyHat", screen.transform).GetComponent<RectTransform>();
            return screen.Set("m_LayoutGroup", layout).Set("m_Rules", rules).Set("m_TextScorePrefab", scoreText).Set("m_PointyHat", pointyHat).Fill();
        }

        /// <summary>
        /// The hint banner, with one slide (appear below the screen edge, show, hide) that every hint position falls back to,
        /// its two title frames, whose first child is the backing tinted in the game's colour, and its two description
        /// panels (with a title, without), each shown with its text.
        /// </summary>
        public static UIServerMessageWidget MessageWidget()
        {
            UIServerMessageWidget widget = SceneKit.Template<UIServerMessageWidget>();
            foreach (string frame in new[] { "m_TitleFrame", "m_TitleFrameBig" })
            {
                GameObject go = SceneKit.Make(frame.Substring(2), widget.transform);
                SceneKit.Ui<UnityEngine.UI.Image>("Backing", go.transform);
                widget.Set(frame, go);
            }
            foreach (string text in new[] { "m_DescriptionTextWithTitle", "m_DescriptionTextWithoutTitle" })
            {
                Transform panel = SceneKit.Make(text.Substring(2) + "Panel", widget.transform).transform;
                widget.Set(text, SceneKit.Ui<TMPro.TextMeshProUGUI>("Text", panel));
            }
            widget.Fill();
            object slide = SceneKit.AddEntry(widget, "m_Animations");
            slide.Set("YAppear", -200f).Set("YVisible", 0f).Set("YHide", -200f);
            return widget;
        }

        /// <summary>
        /// A tutorial animation shown on the TV (the phone and its hint): its show state's clip tells,
        /// on the UI's own clock, that the phone's loop has started (at 1 s) and that it has played
        /// once (at 2 s); a tilt tutorial's clip first asks the phones to calibrate (and waits for them).
        /// </summary>
        public static Frantics.UIServer.UITutorialAnimationItem TutorialAnimationItem(bool calibrates = false)
        {
            var item = SceneKit.Template<Frantics.UIServer.UITutorialAnimationItem>();
            Animator animator = item.GetComponent<Animator>();
            animator.SetBool("Show", false);
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            var show = new AnimationClip { name = "Show" }.Set("m_Length", 2f);
            var events = new System.Collections.Generic.List<AnimationEvent>
            {
                new AnimationEvent { functionName = "TriggerPhoneAnimationStartLoop", time = 1f },
                new AnimationEvent { functionName = "SetEnd", time = 2f },
            };
            if (calibrates)
            {
                events.Insert(0, new AnimationEvent { functionName = "TriggerClientGyroCalibration", time = 0.5f });
            }
            show.events = events.ToArray();
            animator.runtimeAnimatorController = new RuntimeAnimatorController().Set("m_AnimationClips", new[] { show });
            item.gameObject.AddComponent<BoolTransition>().State = "Show";
            return item.Fill();
        }

        /// <summary>The 3-2-1-go countdown of the round intros, which sounds its seconds.</summary>
        public static CountdownUI Countdown()
        {
            return SceneKit.Template<CountdownUI>().Set("b_PlayCountdownSound", true).Fill();
        }

        /// <summary>The distance gauge: its end icons are images, and so is the marker template (hidden) that each marker copies.</summary>
        public static DistanceIndicator DistanceIndicator()
        {
            DistanceIndicator indicator = SceneKit.Template<DistanceIndicator>();
            foreach (string icon in new[] { "m_TopIcon", "m_BottomIcon", "m_LeftIcon", "m_RightIcon" })
            {
                indicator.Set(icon, SceneKit.Ui<UnityEngine.UI.Image>(icon.Substring(2), indicator.transform).GetComponent<RectTransform>());
            }
            GameObject marker = SceneKit.Ui<UnityEngine.UI.Image>("Marker", indicator.transform).gameObject;
            marker.SetActive(false);
            return indicator.Set("m_MarkerTemplate", marker).Fill();
        }

        /// <summary>The phone's ready button: a button with a label and the glow that calls for a press.</summary>
        public static UnityEngine.UI.Button ReadyButton()
        {
            UnityEngine.UI.Button button = SceneKit.Template<UnityEngine.UI.Button>("ReadyButton");
            button.gameObject.AddComponent<UnityEngine.UI.Image>();
            button.gameObject.AddComponent<Animator>();
            button.gameObject.AddComponent<ButtonNotificationController>();
            SceneKit.Make("Text", button.transform).AddComponent<TMPro.TextMeshProUGUI>();
            return button.Fill();
        }

        /// <summary>A speech bubble of the phone's dialogue: its image and, under it, its text.</summary>
        public static WalkTextBubble TextBubble()
        {
            WalkTextBubble bubble = SceneKit.Template<WalkTextBubble>("TextBubble");
            SceneKit.Make("Text", bubble.transform).AddComponent<TMPro.TextMeshProUGUI>();
            return bubble.Fill();
        }
    }
}
