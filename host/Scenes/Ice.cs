/*
 * Builds the TV-side ice scene from code and builds the matching phone-side scene. BuildServer
 * makes the mountain first, so that Tiers, Prop, Coin and CoinSpawns can return objects that are
 * then wired into the game state, the player manager and the camera controller. Each component is
 * configured through named fields with Set, and each chain ends with Fill. Every height is
 * measured from PlateauHeight, and the length of StageRadii decides how many tiers and grounds
 * exist and how wide each one is. Both builders switch their root on only as their very last step.
 */
using System.Collections.Generic;
using Frantics.Ice;
using Frantics.MiteMex;
using Frantics.Spawners;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Ice_server: the icy plateau on the mountain top, in tiers whose ground shrinks as they
    /// break (each tier's ground collider gives way to the next, smaller one), a few loose props,
    /// the coins that turn up on it, and the fox who throws the first one. The TV looks at the
    /// mountain from its front, so that tilting moves a player as the phone is tilted.
    /// </summary>
    public static class Ice
    {
        /// <summary>
        /// World height of the plateau's top surface. The ground boxes, props, coin point, spawn
        /// ring, fox and fall height are all placed relative to it, so changing this value moves
        /// the whole playing area together. For example, the player fall height works out as 18 - 6
        /// = 12.
        /// </summary>
        private const float PlateauHeight = 18f;
        /// <summary>
        /// Half-widths of the playable ground, widest first, one per tier. Tiers builds Length
        /// tiers and Length + 1 grounds from this array. BuildServer also uses the first entry for
        /// the coin spawn radius (8) and half of it for the player ring (4), so adding or
        /// reordering entries changes all of these at once.
        /// </summary>
        private static readonly float[] StageRadii = { 8f, 6f, 4f };

        /// <summary>
        /// Several steps depend on order. The tiers, the coin template, the coin spawner and the
        /// thrown coin must exist before the game state is filled. The spawn ring must exist before
        /// the player manager takes it. The camera modules must all be set before the controller is
        /// filled.
        /// </summary>
        public static void BuildServer()
        {
            IceSceneContext context = ServerLevel.Root<IceSceneContext>("Ice_server");
            // Transform.Find returns null when the root has no child called "Main Camera", and the
            // next line would then throw.
            Transform camera = context.transform.Find("Main Camera");
            // A pitch of 35 degrees down and a yaw of 180 make the camera look toward -z from the
            // +z side. Over the 26 units back to z = 0, the line of sight drops about 26 × tan 35°
            // ≈ 18 units. It therefore crosses the centre of the mountain near y = 14, just under
            // the 18-unit surface, with the fox on the far side at z = -12.
            camera.position = new Vector3(0f, 32f, 26f);
            camera.rotation = Quaternion.Euler(35f, 180f, 0f);

            ServerLevel.Part<IceNetworking>(context);
            // Mountain is the shared parent for the grounds, tiers, props, coin point, no-airbrake
            // zone and player spawn ring.
            Transform mountain = SceneKit.Make("Mountain", context.transform).transform;
            // Built before the props and the coin so that the game state can receive the whole
            // tier array. Once this returns, Ground0 is the only active ground.
            IceBreakableParts[] tiers = Tiers(mountain);
            // Both props stand at the surface height, inside the first ground's 16 × 16 box (x and
            // z within ±8). The tree is not an IcePhysicsObject, so Prop adds one to it. The sign
            // already is one, so Prop leaves it as it is.
            Prop<IceTree>("tree", new Vector3(-6f, PlateauHeight, -3f), mountain);
            Prop<IcePhysicsObject>("sign_slippery", new Vector3(5f, PlateauHeight, 4f), mountain);

            // One coin template is shared: the thrown coin and the interval spawner both receive
            // this same GameObject.
            GameObject coin = Coin();
            Transform coinPoint = SceneKit.Make("CoinPoint", mountain).transform;
            // Half a unit above the surface. This point is used as the camera focus, as the
            // fail-safe coin position, and as the parent of the coin spawner.
            coinPoint.position = new Vector3(0f, PlateauHeight + 0.5f, 0f);
            // The spawn radius equals the widest tier, 8, and b_UseSpawnerPosition centres it on
            // CoinPoint. The same instance is later passed to CoinSpawns, where it is typed as a
            // SpawnManager, so the game state and the spawner controller both refer to this one
            // spawner.
            SpawnRandomPosInsideRadius coinSpawner = SceneKit.Make<SpawnRandomPosInsideRadius>("CoinSpawner", coinPoint)
                .Set("m_SpawnRadius", StageRadii[0]).Set("b_UseSpawnerPosition", true);

            Transform fox = Walk.BuildFox(context.transform).transform;
            // The fox stands 4 units above the plateau at z = -12, beyond the first ground's edge
            // at z = -8.
            fox.position = new Vector3(0f, PlateauHeight + 4f, -12f);
            Transform hand = SceneKit.Make("FoxHand", fox).transform;
            // The offset is local to the fox, so the hand keeps its place relative to the fox
            // wherever the fox is moved.
            hand.localPosition = new Vector3(0.5f, 2f, 0f);
            // The thrown coin is a child of the scene root, not of the hand. The hand reaches it
            // only through m_SoftParent.
            IceThrownCoin thrown = SceneKit.Make<IceThrownCoin>("ThrownCoin", context.transform)
                .Set("m_SoftParent", hand).Set("m_CointToSpawn", coin).Fill();
            // An empty trigger box left at Unity's default unit size. Because isTrigger is set, it
            // reports overlaps without blocking any movement.
            BoxCollider noAirbrake = SceneKit.Make<BoxCollider>("NoAirbrakeZone", mountain);
            noAirbrake.isTrigger = true;

            // The game state is filled only after everything it references exists. CoinSpawns runs
            // inside the argument list, so the spawner controller is created at this point, after
            // the thrown coin and before the player spawns.
            SceneKit.Make<IceGameState>("IceGameState", context.transform)
                .Set("DestructibleParts", tiers)
                .Set("m_CoinSpawner", coinSpawner)
                .Set("m_ThrownCoin", thrown)
                .Set("m_GameCameraFocusPoint", coinPoint)
                .Set("m_FailSafeCoinSpawnPoint", coinPoint)
                .Set("m_FailSafeCoinGroundLevelCheck", PlateauHeight)
                .Set("m_NorAirbreakZone", noAirbrake)
                .Set("m_CoinSpawners", new[] { CoinSpawns(context.transform, coinSpawner, coin) })
                .Fill();

            // The spawn ring radius is 8 × 0.5 = 4, half of the first ground's half-width. The
            // component is read back with GetComponent when the manager is configured below.
            Transform spawns = SceneKit.Make<SpawnInCircle>("PlayerSpawns", mountain)
                .Set("m_SpawnRadius", StageRadii[0] * 0.5f).Set("m_SpawnPositionRadius", 1f).Set("b_UseSpawnerPosition", true).transform;
            // The position is set after Make, placing the ring 0.05 above the 18-unit surface,
            // just clear of the ground boxes' tops.
            spawns.position = new Vector3(0f, PlateauHeight + 0.05f, 0f);
            // The three lambdas receive the manager, each player and each AI, in that order. The
            // fall height 18 - 6 = 12 lies 6 units below the surface.
            ServerLevel.Players<IcePlayerManager, IcePlayer, IceAI>(context, false,
                manager => manager.Set("m_PlayerSpawnManager", spawns.GetComponent<SpawnInCircle>()).Set("m_FallHeight", PlateauHeight - 6f),
                player => ServerLevel.PlayerBody(player),
                ai => ai.Set("m_TimeToNextPosition", new Vector2(1f, 3f)).Set("m_JumpCooldown", new Vector2(2f, 6f)).Empty("m_Target"));

            // The tutorial helpers take the UI returned here, so it must be created before they
            // are called.
            UIServerGeneric ui = ServerLevel.Ui<IceServerUI>(context);
            ServerLevel.Tutorials(ui, "m_ControlTutorial", Widgets.TutorialAnimationItem(true), "MoveTutorial");
            ServerLevel.ControlTutorials(ui, "JumpTutorial");
            // IntroFoxModule is parented to the scene root, while the two tracking modules below
            // are parented to the controller itself.
            IceCameraController cameraController = SceneKit.Make<IceCameraController>("IceCameraController", context.transform)
                .Set("m_IntroFoxModule", Jog.Module<FixedCameraModule>("IntroFoxModule", context.transform));
            // Each field name doubles as the object name: Substring(2) removes the leading "m_",
            // so "m_TrackingModule" creates an object called "TrackingModule". A field name
            // without that prefix would lose its first two letters.
            foreach (string module in new[] { "m_TrackingModule", "m_CoinModule" })
            {
                cameraController.Set(module, Jog.Module<RelativeTrackingCameraModule>(module.Substring(2), cameraController.transform));
            }
            // Fill runs only after all three modules have been set.
            cameraController.Fill();
            ServerLevel.Part<IceTutorial>(context);
            // Switching the root on is the final step, so any component that initialises on
            // activation finds every field already set.
            context.gameObject.SetActive(true);
        }

        /// <summary>Ice_client: the phone's generic screens (the tilt and the jump button).</summary>
        public static void BuildClient()
        {
            // The phone side has no geometry. It consists of a root, the same IceNetworking type
            // the server uses, the client manager and the specific UI, and then it is activated.
            IceClientSceneContext context = ClientLevel.Root<IceClientSceneContext>("Ice_client");
            ClientLevel.Part<IceNetworking>(context);
            ClientLevel.Part<IceClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<IceClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>
        /// The tiers, widest first. Tier i stands on ground i until it breaks, then on ground i+1;
        /// only the first ground is there at the start.
        /// </summary>
        private static IceBreakableParts[] Tiers(Transform mountain)
        {
            var grounds = new List<Collider>();
            // The loop deliberately runs Length + 1 times, because the last tier needs a
            // NextCollider. That extra ground, grounds[3], is never the current ground of any
            // tier.
            for (int i = 0; i <= StageRadii.Length; i++)
            {
                // Grounds 0 to 2 take StageRadii directly, and the extra ground takes half of the
                // last radius (4 × 0.5 = 2). The boxes are therefore 16, 12, 8 and 4 units wide.
                float half = i < StageRadii.Length ? StageRadii[i] : StageRadii[StageRadii.Length - 1] * 0.5f;
                BoxCollider ground = SceneKit.Make<BoxCollider>("Ground" + i, mountain);
                // NameToLayer depends on a layer named GameplayGround being defined in the
                // project's layer settings.
                ground.gameObject.layer = LayerMask.NameToLayer("GameplayGround");
                // Each box is centred 1 unit below the surface with a height of 2, so it spans y =
                // 17 to 18 and its top is exactly PlateauHeight. All four boxes share one centre
                // and differ only in width.
                ground.transform.position = new Vector3(0f, PlateauHeight - 1f, 0f);
                ground.size = new Vector3(half * 2f, 2f, half * 2f);
                // Only Ground0 starts active; the other grounds start inactive.
                ground.gameObject.SetActive(i == 0);
                grounds.Add(ground);
            }

            var tiers = new IceBreakableParts[StageRadii.Length];
            for (int i = 0; i < StageRadii.Length; i++)
            {
                GameObject tier = SceneKit.Make("Tier" + i, mountain);
                // Each tier gets an Animator with no controller assigned here.
                tier.AddComponent<Animator>();
                Rigidbody piece = SceneKit.Make<Rigidbody>("Piece", tier.transform);
                // Kinematic, so gravity and collisions do not move the piece.
                piece.isKinematic = true;
                // Each piece sits on its tier's rim along +x, at x = 8, 6 and 4 for tiers 0, 1 and
                // 2, one unit below the surface.
                piece.transform.position = new Vector3(StageRadii[i], PlateauHeight - 1f, 0f);
                // For example, tier 1 gets Ground1 (12 wide) as its current collider, Ground2 (8
                // wide) as its next collider, and a radius of 6.
                tiers[i] = tier.AddComponent<IceBreakableParts>()
                    .Set("CurrentCollider", grounds[i])
                    .Set("NextCollider", grounds[i + 1])
                    .Set("StageRadius", StageRadii[i])
                    .Fill();
            }
            return tiers;
        }

        /// <summary>A loose prop standing on the plateau, still until a player knocks it.</summary>
        private static void Prop<T>(string name, Vector3 position, Transform parent) where T : Component
        {
            // T is the component created along with the object. When T is IcePhysicsObject, the
            // check below therefore already finds it.
            T prop = SceneKit.Make<T>(name, parent);
            prop.transform.position = position;
            // Kinematic, so the prop keeps its place until something else changes that flag or
            // moves it.
            prop.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            // A default BoxCollider is a unit cube. Raising its centre by 0.5 puts its base at the
            // prop's position, so a prop placed at height 18 rests on the surface.
            prop.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            // This check avoids adding a second IcePhysicsObject when T already is one, as happens
            // for the sign.
            if (prop.GetComponent<IcePhysicsObject>() == null)
            {
                prop.gameObject.AddComponent<IcePhysicsObject>();
            }
        }

        /// <summary>The coin a player picks up (a trigger), as a prefab.</summary>
        private static GameObject Coin()
        {
            // The coin is given its own GameObject as m_ObjectToDestroy on the next line.
            PickupCoin coin = SceneKit.Template<PickupCoin>("IceCoin");
            coin.Set("m_ObjectToDestroy", coin.gameObject);
            SphereCollider trigger = coin.gameObject.AddComponent<SphereCollider>();
            // A trigger of radius 0.6 reports overlap without any physical contact.
            trigger.isTrigger = true;
            trigger.radius = 0.6f;
            coin.gameObject.AddComponent<IceCoin>();
            // Fill returns the coin component, and its GameObject is what both coin users receive.
            return coin.Fill().gameObject;
        }

        /// <summary>Coins turn up one at a time on the ground that is left, a few seconds apart, two at most.</summary>
        private static ObjectSpawnerController CoinSpawns(Transform root, SpawnManager spawner, GameObject coin)
        {
            // The controller is placed under the scene root, not under the mountain.
            ObjectSpawnerController controller = SceneKit.Make<ObjectSpawnerController>("CoinSpawnerController", root);
            // AddEntry appends a single spawn-info entry to m_SpawnInfos. That entry uses the one
            // shared radius spawner and the one coin template.
            SceneKit.AddEntry(controller, "m_SpawnInfos")
                .Set("name", "Coins")
                .Set("m_SpawnManagers", new List<SpawnManager> { spawner })
                .Set("m_ObjectsToSpawn", new List<GameObject> { coin })
                .Set("m_SpawnersNumberOfItems", 1)
                .Set("m_RoundNumbers", new List<int>())
                .Set("m_GameModes", new List<Frantics.EGameMode>())
                .Set("m_SpawnAtInterval", true)
                .Set("m_SpawnAtIntervalCount", 1)
                .Set("m_InitialInterval", 2f)
                .Set("m_MinInterval", 4f)
                .Set("m_MaxInterval", 7f)
                .Set("m_MaxActiveObjectsCount", 2)
                .Set("m_MaxTotalObjectCount", -1);
            // The controller is returned already filled, so BuildServer can place it directly into
            // the game state's one-element m_CoinSpawners array.
            return controller.Fill();
        }
    }
}
