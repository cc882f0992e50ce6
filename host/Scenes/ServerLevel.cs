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
        /// AI classes); playerSetup (before the player's references are filled) and aiSetup give the prefabs what their own fields don't.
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
            TPlayer player = SceneKit.Template<TPlayer>();
            playerSetup?.Invoke(player);
            player.Fill();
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
            Tutorials(ui, "m_ControlTutorial", Widgets.TutorialAnimationItem(), identifiers);
        }

        /// <summary>Adds to one of the UI settings' lists of tutorial animations those of the identifiers, each shown by the item.</summary>
        public static void Tutorials(UIServerGeneric ui, string list, UITutorialAnimationItem item, params string[] identifiers)
        {
            foreach (string identifier in identifiers)
            {
                SceneKit.AddEntry(ui.Setting, list).Set("Identifier", identifier).Set("AnimationItemPrefab", item)
                    .Set("SpriteChangeList", new System.Collections.Generic.List<TutorialAnimationSetup.SpriteChange>());
            }
        }

        /// <summary>
        /// A player that the physics keeps upright, whose capsule reaches a little below its feet
        /// (so that it stands just above the ground it rests on).
        /// </summary>
        public static void Upright(Component player)
        {
            player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
            player.GetComponent<CapsuleCollider>().center = new Vector3(0f, 0.9f, 0f);
        }

        /// <summary>The level's floor: a solid slab whose top is at height 0, on the gameplay ground layer.</summary>
        public static BoxCollider Ground(Transform parent, float width, float depth)
        {
            BoxCollider ground = SceneKit.Box(SceneKit.Make("Ground", parent), new Vector3(0f, -0.5f, 0f), new Vector3(width, 1f, depth), false);
            ground.gameObject.layer = LayerMask.NameToLayer("GameplayGround");
            ground.gameObject.tag = "Ground";
            return ground;
        }

        /// <summary>Spawn points on a circle of the given diameter around the middle, at a height, facing the middle.</summary>
        public static SpawnInCircle SpawnCircle(Transform parent, string name, float diameter, float height, float offset)
        {
            SpawnInCircle circle = SceneKit.Make<SpawnInCircle>(name, parent)
                .Set("m_SpawnRadius", diameter)
                .Set("m_Offset", offset)
                .Set("b_UseSpawnerPosition", true);
            circle.transform.position = new Vector3(0f, height, 0f);
            return circle;
        }

        /// <summary>
        /// The body of a player prefab, as the game's physics layers know it: tagged and layered as
        /// a player, a capsule of the given height standing on its feet, kept upright.
        /// </summary>
        public static void PlayerBody(Component player, float height = 1.2f)
        {
            GameObject prefab = player.gameObject;
            prefab.tag = "Player";
            prefab.layer = LayerMask.NameToLayer("GamePlayer");
            CapsuleCollider capsule = prefab.GetComponent<CapsuleCollider>();
            capsule.height = height;
            capsule.center = new Vector3(0f, height * 0.5f, 0f);
            prefab.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        }

        /// <summary>The sabotage tutorial, shown the first time a player is down in a level that has sabotages.</summary>
        public static void SabotageTutorial(UIServerGeneric ui)
        {
            ui.Setting.Set("m_SabotageTutorial", new TutorialAnimationSetup
            {
                Identifier = "Sabotage",
                AnimationItemPrefab = Widgets.TutorialAnimationItem(),
                SpriteChangeList = new System.Collections.Generic.List<TutorialAnimationSetup.SpriteChange>(),
            });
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
