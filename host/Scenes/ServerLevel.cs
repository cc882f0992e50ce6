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
        /// The player manager with its player and AI prefabs (templates holding the level's player and
        /// AI classes); playerSetup and aiSetup give the prefabs what their own fields don't.
        /// </summary>
        public static TManager Players<TManager, TPlayer, TAI>(Component root, bool canAddPlayers, System.Action<TManager> setup = null,
            System.Action<TPlayer> playerSetup = null, System.Action<TAI> aiSetup = null)
            where TManager : Component where TPlayer : Component where TAI : Component
        {
            TAI ai = SceneKit.Prefab<TAI>();
            aiSetup?.Invoke(ai);
            return Players<TManager, TPlayer>(root, canAddPlayers, setup, ai.gameObject, playerSetup);
        }

        /// <summary>The player manager of a level without AI (no NPC prefab: the AI players stand as the level's players).</summary>
        public static TManager Players<TManager, TPlayer>(Component root, bool canAddPlayers, System.Action<TManager> setup = null, GameObject ai = null,
            System.Action<TPlayer> playerSetup = null)
            where TManager : Component where TPlayer : Component
        {
            TPlayer player = SceneKit.Prefab<TPlayer>();
            playerSetup?.Invoke(player);
            TManager manager = SceneKit.Make<TManager>(typeof(TManager).Name, root.transform)
                .Set("m_PlayerPrefab", player.gameObject)
                .Set("m_CanAddPlayers", canAddPlayers);
            setup?.Invoke(manager);
            // Set after the fill: a level without AI keeps it empty.
            return manager.Fill().Set("m_NPCPrefab", ai);
        }

        /// <summary>The tutorial animations of the level's controls in the UI's settings, by their identifiers.</summary>
        public static void ControlTutorials(UIServerGeneric ui, params string[] identifiers)
        {
            ui.Setting.Set("m_ControlTutorial", TutorialSetups(identifiers));
        }

        /// <summary>The level's own tutorial animations (its rules, its items) in the UI's settings, by their identifiers.</summary>
        public static void SpecificTutorials(UIServerGeneric ui, params string[] identifiers)
        {
            ui.Setting.Set("m_SpecificTutorialAnimations", TutorialSetups(identifiers));
        }

        /// <summary>The sabotage tutorial, shown the first time a player is down in a level that has sabotages.</summary>
        public static void SabotageTutorial(UIServerGeneric ui)
        {
            ui.Setting.Set("m_SabotageTutorial", TutorialSetups("Sabotage")[0]);
        }

        private static System.Collections.Generic.List<TutorialAnimationSetup> TutorialSetups(params string[] identifiers)
        {
            var item = Widgets.TutorialAnimationItem();
            var setups = new System.Collections.Generic.List<TutorialAnimationSetup>();
            foreach (string identifier in identifiers)
            {
                setups.Add(new TutorialAnimationSetup
                {
                    Identifier = identifier,
                    AnimationItemPrefab = item,
                    SpriteChangeList = new System.Collections.Generic.List<TutorialAnimationSetup.SpriteChange>(),
                });
            }
            return setups;
        }

        /// <summary>
        /// The TV's generic UI on a canvas, with the level's own UI component beside it; setup sets
        /// that component's own references before the rest are filled.
        /// </summary>
        public static UIServerGeneric Ui<TSpecific>(Component root, System.Action<TSpecific> setup = null) where TSpecific : Component
        {
            GameObject go = SceneKit.Make("UIServerGeneric", root.transform);
            go.AddComponent<Canvas>();
            TSpecific specific = go.AddComponent<TSpecific>();
            setup?.Invoke(specific);
            specific.Fill();
            return go.AddComponent<UIServerGeneric>().Fill();
        }

        /// <summary>The TV's generic UI on a canvas, which finds the level's own UI where the scene holds it under the root.</summary>
        public static UIServerGeneric Ui(Component root)
        {
            GameObject go = SceneKit.Make("UIServerGeneric", root.transform);
            go.AddComponent<Canvas>();
            return go.AddComponent<UIServerGeneric>().Fill();
        }
    }
}
