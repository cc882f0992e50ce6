using System;
using Frantics.Common;
using Frantics.UI;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// What every `_client` level scene holds: the scene context at the root, the UI camera, the
    /// event system, and the phone's generic UI with its settings (which name the level's own
    /// screen prefab) and widget templates; and the phone's building blocks: buttons with the calls
    /// their scene file holds, and panels that cover the screen.
    /// </summary>
    public static class ClientLevel
    {
        /// <summary>The inactive root holding the scene context; activate it when the scene is built.</summary>
        public static T Root<T>(string sceneName) where T : Component
        {
            GameObject root = SceneKit.Root(sceneName);
            T context = root.AddComponent<T>();
            Camera camera = SceneKit.Make<Camera>("UICamera", root.transform);
            camera.gameObject.tag = "MainCamera";
            SceneKit.Make<EventSystem>("EventSystem", root.transform);
            SceneKit.Make<LansaRex.WindowFocusManager>("WindowFocusManager", root.transform);
            return context;
        }

        /// <summary>A manager of the level under the root, its serialized references filled with plain objects.</summary>
        public static T Part<T>(Component root) where T : Component
        {
            return ServerLevel.Part<T>(root);
        }

        /// <summary>
        /// The level's own phone UI: a prefab holding TSpecific (and its companions), whose own
        /// references setup sets before the rest are filled. The settings asset names it.
        /// </summary>
        public static TSpecific Specific<TSpecific>(Action<TSpecific> setup = null) where TSpecific : UIClientGameSpecific
        {
            TSpecific specific = SceneKit.Template<TSpecific>(typeof(TSpecific).Name);
            setup?.Invoke(specific);
            return specific.Fill();
        }

        /// <summary>
        /// The phone's generic UI on a canvas under the root, with its widget templates and its
        /// settings: the level's own UI prefab (none: the generic screens alone) and the level's
        /// values of the settings asset. Its panels are drawn in this order, each over the ones
        /// before: the level's screens, the widgets, the ready panel, the look-at-TV and waiting
        /// overlays, how to play, the pause overlay, the settings button, the safe area (settings panel,
        /// message bar, Wi-Fi notice) and the reconnect overlay. A level whose code reads its own kind of settings gives that asset.
        /// </summary>
        public static UIClientGeneric Ui(Component root, UIClientGameSpecific specificPrefab = null, Action<UIClientSettings> settings = null, UIClientSettings asset = null)
        {
            asset = asset ?? ScriptableObject.CreateInstance<UIClientSettings>();
            asset.name = root.gameObject.name + "_UIClientSettings";
            asset.SpecificUIPrefab = specificPrefab;
            asset.AdditionalHowToWinKeys = new string[0];
            asset.HowToPlayInstructions = new HowToPlayInputInstruction[0];
            settings?.Invoke(asset);

            GameObject go = SceneKit.Make("UIClientGeneric", root.transform);
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            UIClientGeneric ui = go.AddComponent<UIClientGeneric>();
            Transform t = go.transform;
            ui.Set("m_SpecificClientUIContainer", SceneKit.Ui<RectTransform>("SpecificClientUIContainer", t))
                .Set("m_GenericPrefabHolder", SceneKit.Ui<RectTransform>("GenericPrefabHolder", t))
                .Set("m_ReadyPanel", SceneKit.Ui<RectTransform>("ReadyPanel", t).gameObject)
                .Set("m_LookAtTVScreenOverlay", Overlay("LookAtTVScreenOverlay", t).transform)
                .Set("m_WaitForOtherPlayersOverlay", Overlay("WaitForOtherPlayersOverlay", t).transform)
                .Set("m_HowToPlayPrefabHolder", SceneKit.Ui<RectTransform>("HowToPlayPrefabHolder", t))
                .Set("m_HowToPlayButton", Button("HowToPlayButton", t, ui.ShowHowToPlayPanel).transform)
                .Set("m_PauseOverlay", Overlay("PauseOverlay", t).transform);
            GameObject settingsButton = SceneKit.Ui<RectTransform>("SettingButtonPanel", t).gameObject;
            Button("SettingsButton", settingsButton.transform).onClick.AddBoolPersistentListener(ui.ShowSettingsMenu, true);
            ui.Set("m_SettingButtonPanel", settingsButton).Set("m_SafeArea", SceneKit.Ui<RectTransform>("SafeArea", t));

            GameObject reconnect = Overlay("ReconnectOverlay", t);
            GameObject tryAgain = SceneKit.Ui<RectTransform>("ReconnectPage1", reconnect.transform).gameObject;
            Button("TryAgainButton", tryAgain.transform, ui.TryReconnect);
            GameObject giveUp = SceneKit.Ui<RectTransform>("ReconnectPage2", reconnect.transform).gameObject;
            Button("TryAgainButton", giveUp.transform, ui.TryReconnect);
            Button("LeaveButton", giveUp.transform, ui.DisconnectAndLeaveGame, ui.LeaveGame);
            ui.Set("m_ReconnectMainObject", reconnect).Set("m_ReconnectPage1Object", tryAgain).Set("m_ReconnectPage2Object", giveUp);

            return ui.Set("m_Setting", asset)
                .Set("m_ReadyButtonPrefab", Widgets.ReadyButton())
                .Set("m_SettingsPanelPrefab", ClientSettings.Panel())
                .Set("m_ActionSwipePrefab", SwipeArea())
                .Set("m_ActionLauncherPrefab", Launcher())
                .Set("m_PlayerChoicePrefab", PlayerChoice())
                .Set("m_WiFiDisconnectionPanelPrefab", WiFiNotice())
                .Fill();
        }

        /// <summary>A button under the parent: an image that takes the touches, a label, and the calls its click makes, as its scene file holds them.</summary>
        public static Button Button(string name, Transform parent, params UnityAction[] calls)
        {
            Button button = SceneKit.Ui<Button>(name, parent);
            button.gameObject.AddComponent<Image>();
            SceneKit.Make("Text", button.transform).AddComponent<TMPro.TextMeshProUGUI>();
            foreach (UnityAction call in calls)
            {
                button.onClick.AddPersistentListener(call);
            }
            return button;
        }

        /// <summary>A panel covering the screen (stretched over its parent; its image takes the touches meant for what lies under it), hidden until the code shows it.</summary>
        public static GameObject Overlay(string name, Transform parent, bool active = false)
        {
            Image image = SceneKit.Ui<Image>(name, parent);
            image.rectTransform.anchorMin = Vector2.zero;
            image.rectTransform.anchorMax = Vector2.one;
            return active ? image.gameObject : Hidden(image.gameObject);
        }

        /// <summary>An object the scene holds inactive until the code shows it.</summary>
        public static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        /// <summary>The swipe area: an image taking the touches, whose event trigger hands a finger's press and release to the swipe input; four direction markers.</summary>
        private static GenericSwipeInput SwipeArea()
        {
            GenericSwipeInput swipe = SceneKit.Template<GenericSwipeInput>("ActionSwipe");
            swipe.gameObject.AddComponent<Image>();
            EventTrigger trigger = swipe.gameObject.AddComponent<EventTrigger>();
            Trigger(trigger, EventTriggerType.PointerDown, swipe.PointerDown);
            Trigger(trigger, EventTriggerType.PointerUp, swipe.PointerUp);
            var markers = new GameObject[4];
            for (int i = 0; i < markers.Length; i++)
            {
                markers[i] = SceneKit.Make("Direction" + i, swipe.transform);
            }
            return swipe.Set("m_SwipeDirectionImages", markers).Fill();
        }

        /// <summary>
        /// The launcher: an image taking the touches, whose press starts the pull (the launcher follows the finger
        /// from there and lets go when it lifts), and the dotted arc that a full pull reaches.
        /// </summary>
        private static ClientSwipeLauncher Launcher()
        {
            ClientSwipeLauncher launcher = SceneKit.Template<ClientSwipeLauncher>("ActionLauncher");
            launcher.gameObject.AddComponent<Image>();
            Trigger(launcher.gameObject.AddComponent<EventTrigger>(), EventTriggerType.PointerDown, launcher.StartSwipe);
            Image reach = SceneKit.Ui<Image>("PartialDottedCircle", launcher.transform);
            reach.rectTransform.sizeDelta = new Vector2(600f, 600f);
            // Placed where the settings place it by default, so that placing it again leaves the start image where it is.
            return launcher.Set("m_PartialDottedCircle", reach).Set("m_LauncherPosition", ClientSwipeLauncher.LauncherPositionEnum.BOTTOM).Fill();
        }

        /// <summary>
        /// The choice of a player (to give to, to sabotage): a button per player (its avatar and
        /// name; its animator marks the chosen one), and in each layout the panel the buttons go in,
        /// the pointer and the accept button that games without sabotages use, hidden until the code
        /// shows the one of the layout with an accept button.
        /// </summary>
        private static PlayerChoiceUI PlayerChoice()
        {
            PlayerChoiceUI choice = SceneKit.Template<PlayerChoiceUI>("PlayerChoice");
            TargetAvatarButton target = SceneKit.Template<TargetAvatarButton>("TargetButton");
            target.gameObject.AddComponent<Image>();
            target.gameObject.AddComponent<Animator>();
            target.UIButton.onClick.AddPersistentListener(target.OnClick);
            foreach (string layout in new[] { "m_WithAcceptUI", "m_WithoutAcceptUI" })
            {
                GameObject container = SceneKit.Ui<RectTransform>(layout.Substring(2), choice.transform).gameObject;
                Button accept = Button("AcceptButton", container.transform, choice.ClickedAcceptButton);
                Hidden(accept.gameObject);
                typeof(PlayerChoiceUI).GetField(layout, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(choice)
                    .Set("Container", container).Set("AcceptButton", accept).Set("AcceptButtonText", accept.GetComponentInChildren<TMPro.TMP_Text>());
            }
            return choice.Set("m_TargetButtonPrefab", target.Fill()).Fill();
        }

        /// <summary>An entry of the trigger that calls the method when the event reaches it.</summary>
        public static void Trigger(EventTrigger trigger, EventTriggerType type, UnityAction call)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(call);
            trigger.triggers.Add(entry);
        }

        /// <summary>An entry of the trigger that hands the event's data to the method.</summary>
        public static void Trigger(EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> call)
        {
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddPersistentListener(call);
            trigger.triggers.Add(entry);
        }

        /// <summary>The notice that the phone's Wi-Fi is off: a panel over the screen, its help page, and the bar that reports the connection.</summary>
        private static UIClientWiFiDisconnection WiFiNotice()
        {
            UIClientWiFiDisconnection notice = SceneKit.Template<UIClientWiFiDisconnection>("WiFiDisconnection");
            return notice.Set("m_MainPanel", Overlay("MainPanel", notice.transform, true)).Fill();
        }
    }
}
