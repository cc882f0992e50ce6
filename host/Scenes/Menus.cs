using Frantics;
using Frantics.UIServer;
using GalvoNor.Audio;
using LansaRex;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host.Scenes
{
    /// <summary>
    /// The TV's menus that the init scene keeps across scene loads: the options (the pad's options button;
    /// its volumes go into the mixer that the audio manager holds), the credits, the hotspot dialog and the
    /// no-connections pause, with the init scene's focus manager; and the lobby's help and first-time end
    /// slides (prefabs that its TV UI instantiates).
    /// </summary>
    public static class Menus
    {
        /// <summary>Length of the help's intro video, in seconds.</summary>
        private const double HelpVideoLength = 4.0;

        public static void Build(Transform core, HostOptions options)
        {
            AudioMixer mixer = new AudioMixer { name = "MasterMixer" };
            core.GetComponentInChildren<GlobalAudioManager>(true).Set("m_AudioMixer", mixer);
            SceneKit.Make<WindowFocusManager>("WindowFocusManager", core);
            Options(core, mixer);
            Credits(core);
            Hotspot(core);
            UINoConnections noConnections = SceneKit.Make<UINoConnections>("UINoConnections", core).Fill();
            noConnections.Get<GameObject>("m_Panel").SetActive(false);
            MenuPresser.AddTo(core, options.Pad);
        }

        /// <summary>
        /// The options window: a list of the three volume sliders and the switches and buttons, each marked
        /// when selected, in a scroll view; it starts hidden below the screen.
        /// </summary>
        private static void Options(Transform core, AudioMixer mixer)
        {
            GameObject go = Window("UIOptions", core);
            RectTransform window = SceneKit.Ui<RectTransform>("OptionsWindow", go.transform);
            ScrollRect scroll = SceneKit.Ui<ScrollRect>("ScrollView", window);
            RectTransform viewport = SceneKit.Ui<RectTransform>("Viewport", scroll.transform);
            RectTransform list = SceneKit.Ui<RectTransform>("Content", viewport);
            scroll.Set("m_Viewport", viewport).Set("m_Content", list);
            go.AddComponent<UIOptions>()
                .Set("m_AudioMixer", mixer)
                .Set("m_MusicSlider", Slider("MusicSlider", list))
                .Set("m_SFXSlider", Slider("SFXSlider", list))
                .Set("m_VOSlider", Slider("VOSlider", list))
                .Set("m_SubtitlesToggle", Switch("SubtitlesToggle", list))
                .Set("m_TutorialToggle", Switch("TutorialToggle", list))
                .Set("m_QuickPlayToggle", Switch("QuickPlayToggle", list))
                .Set("m_RestartButton", Item("RestartButton", list))
                .Set("m_CreditsButton", Item("CreditsButton", list))
                .Set("m_HotspotButton", Item("HotspotButton", list))
                .Set("m_ShowIPButton", Item("ShowIPButton", list))
                .Set("m_ScrollRect", scroll)
                .Set("m_OptionsWindow", window)
                .Set("m_ShowHideYOffset", 1080f)
                .Fill();
        }

        /// <summary>The credits, rolling the lines of the credits file (held by the scene; its text is not in this repository).</summary>
        private static void Credits(Transform core)
        {
            GameObject go = Window("UICredits", core);
            RectTransform content = SceneKit.Ui<RectTransform>("Content", go.transform);
            var lines = new[]
            {
                CreditsLine<UICreditsObjectSingleColumn>("SingleColumn", "m_Text"),
                CreditsLine<UICreditsObjectTwoColumns>("TwoColumns", "m_Text", "m_Text2"),
                CreditsLine<UICreditsObjectSpace>("Space"),
            };
            go.AddComponent<UICredits>()
                .Set("m_Content", content.gameObject)
                .Set("m_CreditsContainer", content)
                .Set("m_UIButtonsAvailablePrefab", Widgets.ButtonsAvailable().gameObject)
                .Set("m_Credits", new TextAsset("SingleColumn\tCREDITS\t\nSpace\t1\t\nTwoColumns\t(the credits file\tis not in this repository)\n"))
                .Set("m_UIObjects", new System.Collections.Generic.List<UICreditsObject>(lines))
                .Fill();
        }

        private static UICreditsObject CreditsLine<T>(string type, params string[] texts) where T : UICreditsObject
        {
            T line = SceneKit.Template<T>(type + "Line");
            line.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 60f);
            foreach (string text in texts)
            {
                line.Set(text, SceneKit.Make<TextMeshProUGUI>(text.Substring(2), line.transform));
            }
            return line.Set("m_Type", type).Fill();
        }

        /// <summary>The hotspot dialog: its message and the yes and no buttons.</summary>
        private static void Hotspot(Transform core)
        {
            GameObject go = Window("UIHotspotSetup", core);
            UIHotspotSetup setup = go.AddComponent<UIHotspotSetup>();
            ClientLevel.Button("YesButton", go.transform, setup.ClickedYes);
            ClientLevel.Button("NoButton", go.transform, () => setup.Show(false));
            setup.Fill();
        }

        /// <summary>
        /// The lobby's help: four steps (the intro video on the first, the hotspot on the third), each with its
        /// dot position, text and picture, and the step items the selection moves through.
        /// </summary>
        public static UIHelp Help()
        {
            UIHelp help = SceneKit.Template<UIHelp>("UIHelp");
            Transform t = help.transform;
            help.gameObject.AddComponent<CanvasGroup>();
            var dots = new Transform[4];
            var steps = new UIHelpFocusable[4];
            for (int i = 0; i < steps.Length; i++)
            {
                dots[i] = SceneKit.Point("Dot" + i, t, new Vector3(i * 100f, 0f, 0f));
                steps[i] = SceneKit.Ui<Button>("Step" + i, t).gameObject.AddComponent<UIHelpFocusable>().Set("m_SelectedItem", i);
            }
            VideoPlayer video = SceneKit.Make<VideoPlayer>("IntroVideo", t);
            video.clip = new VideoClip().Set("m_Length", HelpVideoLength);
            video.playOnAwake = false;
            help.DotPositions = dots;
            help.StepsContents = Groups("StepContent", t, 4);
            help.StepsImages = Groups("StepImage", t, 4);
            return help.Set("m_CanvasGroup", help.GetComponent<CanvasGroup>())
                .Set("m_SelectableSteps", steps)
                .Set("m_VideoPlayer", video.gameObject.AddComponent<LansaRex.Video.NNVideoPlayerController>())
                .Fill();
        }

        /// <summary>The first-time end slides: two, each a text and a picture.</summary>
        public static UIFirstTimeEnd FirstTimeEnd()
        {
            UIFirstTimeEnd slides = SceneKit.Template<UIFirstTimeEnd>("UIFirstTimeEnd");
            slides.gameObject.AddComponent<Canvas>();
            return slides.Set("m_CanvasGroup", slides.gameObject.AddComponent<CanvasGroup>())
                .Set("m_StepsContents", Groups("SlideContent", slides.transform, 2))
                .Set("m_StepsImages", Groups("SlideImage", slides.transform, 2))
                .Fill();
        }

        private static CanvasGroup[] Groups(string name, Transform parent, int count)
        {
            var groups = new CanvasGroup[count];
            for (int i = 0; i < count; i++)
            {
                groups[i] = SceneKit.Ui<CanvasGroup>(name + i, parent);
                groups[i].alpha = 0f;
            }
            return groups;
        }

        /// <summary>A menu's own canvas, its group fading it in and out.</summary>
        private static GameObject Window(string name, Transform parent)
        {
            GameObject go = SceneKit.Make(name, parent);
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasGroup>();
            return go;
        }

        /// <summary>A volume slider from 0 to 1.</summary>
        private static Slider Slider(string name, Transform parent)
        {
            Slider slider = SceneKit.Ui<Slider>(name, parent);
            slider.gameObject.AddComponent<Image>();
            slider.maxValue = 1f;
            slider.gameObject.AddComponent<MarkSelected>();
            return slider;
        }

        /// <summary>A button of the list, marked when selected, its label beside it.</summary>
        private static Button Item(string name, Transform parent)
        {
            Button button = SceneKit.Ui<Button>(name, parent);
            SceneKit.Make<TextMeshProUGUI>("Text", button.transform);
            button.gameObject.AddComponent<MarkSelected>();
            return button;
        }

        /// <summary>A switch of the list: a button whose label shows its value.</summary>
        private static Button Switch(string name, Transform parent)
        {
            Button button = Item(name, parent);
            button.gameObject.AddComponent<SelSwitchButton>().Set("m_SwitchText", button.GetComponentInChildren<TextMeshProUGUI>(true));
            return button;
        }
    }
}
