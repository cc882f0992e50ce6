using System;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host.Scenes
{
    /// <summary>
    /// What every `_client` level scene holds: the scene context at the root, the UI camera, the
    /// event system, and the phone's generic UI with its settings (which name the level's own
    /// screen prefab) and widget templates.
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
        /// values of the settings asset.
        /// </summary>
        public static UIClientGeneric Ui(Component root, UIClientGameSpecific specificPrefab = null, Action<UIClientSettings> settings = null)
        {
            UIClientSettings asset = ScriptableObject.CreateInstance<UIClientSettings>();
            asset.name = root.gameObject.name + "_UIClientSettings";
            asset.SpecificUIPrefab = specificPrefab;
            asset.AdditionalHowToWinKeys = new string[0];
            asset.HowToPlayInstructions = new HowToPlayInputInstruction[0];
            settings?.Invoke(asset);

            GameObject go = SceneKit.Make("UIClientGeneric", root.transform);
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            return go.AddComponent<UIClientGeneric>()
                .Set("m_Setting", asset)
                .Set("m_ReadyButtonPrefab", Widgets.ReadyButton())
                .Set("m_SettingsPanelPrefab", Widgets.SettingsPanel())
                .Fill();
        }
    }
}
