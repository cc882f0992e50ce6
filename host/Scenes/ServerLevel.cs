using System.Collections.Generic;
using System.Linq;
using Frantics.UIServer;
using UnityEngine;
using LansaRex.CameraSystem;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// What every `_server` level scene holds: the scene context at the root, the main camera, the
    /// event system and the TV's generic UI with its widget templates.
    /// </summary>
    public static class ServerLevel
    {
        /// <summary>The inactive root holding the scene context; activate it when the scene is built.</summary>
        public static T Root<T>(string sceneName) where T : Component
        {
            GameObject root = SceneKit.Root(sceneName);
            T context = root.AddComponent<T>();
            Camera camera = SceneKit.Make<Camera>("Main Camera", root.transform);
            camera.gameObject.tag = "MainCamera";
            camera.gameObject.AddComponent<CameraEffectsController>().Fill();
            SceneKit.Make<EventSystem>("EventSystem", root.transform);
            SceneKit.Make<LansaRex.WindowFocusManager>("WindowFocusManager", root.transform);
            return context;
        }

        /// <summary>A manager of the level under the root, its serialized references filled with plain objects.</summary>
        public static T Part<T>(Component root) where T : Component
        {
            return SceneKit.Make<T>(typeof(T).Name, root.transform).Fill();
        }

        /// <summary>
        /// The player manager with its player and AI prefabs (templates holding the level's player and AI classes);
        /// player and ai set the prefabs' own values before the rest are filled.
        /// </summary>
        public static TManager Players<TManager, TPlayer, TAI>(Component root, bool canAddPlayers, System.Action<TManager> setup = null,
            System.Action<TPlayer> player = null, System.Action<TAI> ai = null)
            where TManager : Component where TPlayer : Component where TAI : Component
        {
            TAI aiPrefab = SceneKit.Template<TAI>();
            ai?.Invoke(aiPrefab);
            return Players<TManager, TPlayer>(root, canAddPlayers, setup, aiPrefab.Fill().gameObject, player);
        }

        /// <summary>The player manager of a level without AI (no NPC prefab: the AI players stand as the level's players).</summary>
        public static TManager Players<TManager, TPlayer>(Component root, bool canAddPlayers, System.Action<TManager> setup = null, GameObject ai = null,
            System.Action<TPlayer> player = null)
            where TManager : Component where TPlayer : Component
        {
            TPlayer playerPrefab = SceneKit.Template<TPlayer>();
            player?.Invoke(playerPrefab);
            TManager manager = SceneKit.Make<TManager>(typeof(TManager).Name, root.transform)
                .Set("m_PlayerPrefab", playerPrefab.Fill().gameObject)
                .Set("m_CanAddPlayers", canAddPlayers);
            setup?.Invoke(manager);
            // Set after the fill: a level without AI keeps it empty.
            return manager.Fill().Set("m_NPCPrefab", ai);
        }

        /// <summary>The fox who hosts the level from a swing (a trapeze just below the height where it talks), and the camera's view of it.</summary>
        public static Frantics.TheFox.Fox SwingFox(Component root)
        {
            Walk.BuildFox(root.transform);
            Frantics.TheFox.Fox fox = root.GetComponentInChildren<Frantics.TheFox.Fox>(true);
            fox.GetComponentInChildren<Frantics.TheFox.FoxDramaController>(true).gameObject.AddComponent<Animator>();
            GameObject trapeze = SceneKit.Make("Trapez", fox.transform);
            trapeze.transform.position = Vector3.up * 12f;
            return fox.Set("m_UseSwing", true).Set("m_Trapez", trapeze);
        }

        /// <summary>
        /// The TV's generic UI on a canvas, with the level's own UI component beside it; setup sets
        /// that component's own references before the rest are filled.
        /// </summary>
        public static UIServerGeneric Ui<TSpecific>(Component root, System.Action<TSpecific> setup = null, System.Action<UIServerSettings> settings = null)
            where TSpecific : Component
        {
            GameObject go = SceneKit.Make("UIServerGeneric", root.transform);
            go.AddComponent<Canvas>();
            TSpecific specific = go.AddComponent<TSpecific>();
            setup?.Invoke(specific);
            specific.Fill();
            UIServerGeneric generic = go.AddComponent<UIServerGeneric>();
            if (settings != null)
            {
                UIServerSettings asset = ScriptableObject.CreateInstance<UIServerSettings>();
                asset.name = root.gameObject.name + "_UIServerSettings";
                settings(asset);
                generic.Set("m_Setting", asset);
            }
            return generic.Fill();
        }

        /// <summary>
        /// The level's tutorial animations in its settings: the control ones (played while the players practise; the one
        /// named calibrating has the phones calibrate their tilt), the specific ones and the others.
        /// </summary>
        public static void Tutorials(UIServerSettings settings, string[] control, string[] specific, string[] other, string calibrating = null)
        {
            settings.Set("m_ControlTutorial", control.Select(id => Widgets.Tutorial(id, id == calibrating)).ToList())
                .Set("m_SpecificTutorialAnimations", specific.Select(id => Widgets.Tutorial(id, false)).ToList())
                .Set("m_TutorialAnimations", other.Select(id => Widgets.Tutorial(id, false)).ToList());
        }
    }
}
