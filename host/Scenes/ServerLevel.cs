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

        /// <summary>The player manager with its player and AI prefabs (templates holding the level's player and AI classes).</summary>
        public static TManager Players<TManager, TPlayer, TAI>(Component root, bool canAddPlayers, System.Action<TManager> setup = null)
            where TManager : Component where TPlayer : Component where TAI : Component
        {
            return Players<TManager, TPlayer>(root, canAddPlayers, setup, SceneKit.Prefab<TAI>().gameObject);
        }

        /// <summary>The player manager of a level without AI (no NPC prefab: the AI players stand as the level's players).</summary>
        public static TManager Players<TManager, TPlayer>(Component root, bool canAddPlayers, System.Action<TManager> setup = null, GameObject ai = null)
            where TManager : Component where TPlayer : Component
        {
            GameObject player = SceneKit.Prefab<TPlayer>().gameObject;
            TManager manager = SceneKit.Make<TManager>(typeof(TManager).Name, root.transform)
                .Set("m_PlayerPrefab", player)
                .Set("m_CanAddPlayers", canAddPlayers);
            setup?.Invoke(manager);
            // Set after the fill: a level without AI keeps it empty.
            return manager.Fill().Set("m_NPCPrefab", ai);
        }

        /// <summary>
        /// The body of the manager's player prefab, as the game's physics layers know it: tagged
        /// and layered as a player, a capsule of the given height standing on its feet, kept
        /// upright.
        /// </summary>
        public static void PlayerBody(Component manager, float height = 1.2f)
        {
            GameObject prefab = manager.Get<GameObject>("m_PlayerPrefab");
            prefab.tag = "Player";
            prefab.layer = LayerMask.NameToLayer("GamePlayer");
            CapsuleCollider capsule = prefab.GetComponent<CapsuleCollider>();
            capsule.height = height;
            capsule.center = new Vector3(0f, height * 0.5f, 0f);
            prefab.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        }

        /// <summary>
        /// The TV's generic UI on a canvas, with the level's own UI component beside it; setup sets
        /// that component's own references before the rest are filled, and settings gives the
        /// level's values of the settings asset (its tutorial animations).
        /// </summary>
        public static UIServerGeneric Ui<TSpecific>(Component root, System.Action<TSpecific> setup = null, System.Action<UIServerSettings> settings = null) where TSpecific : Component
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
    }
}
