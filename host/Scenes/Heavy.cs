using Frantics;
using Frantics.Avatars;
using Frantics.Core;
using Frantics.Heavy;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Heavy_server: a square arena walled in, each player's goal zone on a circle around the
    /// middle facing it, the players on a smaller circle in front of their zones and their balls
    /// on the smallest one. Each round has its own circles (the second turned by an eighth).
    /// </summary>
    public static class Heavy
    {
        private const float ArenaHalfSize = 12f;
        private const int Rounds = 2;

        public static void BuildServer()
        {
            HeavySceneContext context = ServerLevel.Root<HeavySceneContext>("Heavy_server");
            ServerLevel.Part<HeavyNetworking>(context);
            Arena(context.transform);
            ServerLevel.Part<HeavyGameState>(context).Set("m_RoundLayouts", Layouts(context.transform));
            Transform spawners = SceneKit.Make("Spawners", context.transform).transform;
            ServerLevel.Players<HeavyPlayerManager, HeavyPlayer, HeavyAI>(context, false, manager => manager
                .Set("m_PlayerZonePrefab", Zone())
                .Set("m_RoundSpecificPlayerSpawners", RoundCircles(spawners, "PlayerSpawns", 14f, 0.1f))
                .Set("m_RoundSpecificPlayerZonesSpawners", RoundCircles(spawners, "ZoneSpawns", 20f, 0f))
                .Set("m_RoundSpecificBallSpawners", new SpawnManager[] { ServerLevel.SpawnCircle(spawners, "BallSpawns0", 8f, 0.5f, 0f), ServerLevel.SpawnCircle(spawners, "BallSpawns1", 8f, 0.5f, 0.25f) })
                .Set("m_PracticeBallSpawner", ServerLevel.SpawnCircle(spawners, "PracticeBallSpawns", 5f, 0.5f, 0.1f)), Player);
            ServerLevel.Part<HeavyServerSpecificAssets>(context)
                .Set("BallPrefab", Ball<HeavyBall>("Ball"))
                .Set("PracticeBallPrefab", Ball<Rigidbody>("PracticeBall").gameObject)
                .Set("PowerStompPrefab", SceneKit.Prefab<HeavyPowerStomp>())
                .Set("LongRangeStompPrefab", SceneKit.Prefab<HeavyLargeStomp>());
            ServerLevel.Part<HeavyPoolManager>(context);
            UIServerGeneric ui = ServerLevel.Ui<HeavyServerUI>(context);
            ServerLevel.Tutorials(ui, "m_ControlTutorial", Widgets.TutorialAnimationItem(true), "Movement");
            ServerLevel.ControlTutorials(ui, "Stomp");
            HeavyCameraController camera = SceneKit.Make<HeavyCameraController>("HeavyCameraController", context.transform);
            foreach (string module in new[] { "m_SingleBallMainModule", "m_MultipleBallsMainModule" })
            {
                camera.Set(module, Jog.Module<RelativeTrackingCameraModule>(module.Substring(2), camera.transform));
            }
            camera.Set("m_FoxModule", Jog.Module<FixedCameraModule>("FoxModule", camera.transform))
                .Set("m_IntroModule", Jog.Module<FixedCameraModule>("IntroModule", camera.transform))
                .Fill();
            Walk.BuildFox(context.transform);
            ServerLevel.Part<HeavyTutorial>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>The floor (gameplay ground, where stomps land) and four invisible walls the balls bounce off.</summary>
        private static void Arena(Transform root)
        {
            Transform arena = SceneKit.Make("Arena", root).transform;
            ServerLevel.Ground(arena, ArenaHalfSize * 2f, ArenaHalfSize * 2f);
            for (int side = 0; side < 4; side++)
            {
                Vector3 normal = Quaternion.Euler(0f, 90f * side, 0f) * Vector3.forward;
                float length = ArenaHalfSize * 2f + 2f;
                BoxCollider wall = SceneKit.Box(SceneKit.Make("Wall" + side, arena), normal * (ArenaHalfSize + 0.5f) + Vector3.up, side % 2 == 0 ? new Vector3(length, 2f, 1f) : new Vector3(1f, 2f, length), false);
                wall.gameObject.AddComponent<HeavyInvisibleWall>();
                wall.gameObject.tag = "Wall";
            }
        }

        /// <summary>One layout per round, each switching between its three- and four-player versions.</summary>
        private static RoundLayouts Layouts(Transform root)
        {
            RoundLayouts layouts = SceneKit.Make<RoundLayouts>("RoundLayouts", root);
            var rounds = new GameObject[Rounds];
            for (int i = 0; i < Rounds; i++)
            {
                rounds[i] = SceneKit.Make("Round" + i + "Layout", layouts.transform);
                rounds[i].AddComponent<HeavyPlayerCountDependentLayouts>()
                    .Set("m_3PlayerLayout", SceneKit.Make("3PlayerLayout", rounds[i].transform))
                    .Set("m_4PlayerLayout", SceneKit.Make("4PlayerLayout", rounds[i].transform));
            }
            return layouts.Set("m_RoundLayouts", rounds);
        }

        /// <summary>Per round, the circles for three and for four players (diameter d): round 1 is turned by an eighth.</summary>
        private static HeavyPlayerManager.SpawnManagerOptions[] RoundCircles(Transform parent, string name, float diameter, float height)
        {
            var options = new HeavyPlayerManager.SpawnManagerOptions[Rounds];
            for (int round = 0; round < Rounds; round++)
            {
                options[round].m_3PlayerSpawnManager = ServerLevel.SpawnCircle(parent, name + round + "_3", diameter, height, round * 0.25f);
                options[round].m_4PlayerSpawnManager = ServerLevel.SpawnCircle(parent, name + round + "_4", diameter, height, round * 0.25f);
            }
            return options;
        }

        /// <summary>
        /// A player's zone: the goal (a trigger the balls roll into), the gate with its animation
        /// events and the coin detector.
        /// </summary>
        private static HeavyPlayerZone Zone()
        {
            HeavyPlayerZone zone = SceneKit.Template<HeavyPlayerZone>("PlayerZone");
            BoxCollider goal = SceneKit.Box(SceneKit.Make("Goal", zone.transform), Vector3.up, new Vector3(6f, 2f, 2f), true);
            goal.gameObject.AddComponent<HeavyGoal>();
            Animator gate = SceneKit.Make<Animator>("Gate", zone.transform);
            gate.gameObject.AddComponent<AnimTrigger>();
            BoxCollider coins = SceneKit.Box(SceneKit.Make("CoinDetector", zone.transform), Vector3.up, new Vector3(6f, 2f, 2f), true);
            return zone.Set("m_GateAnimator", gate).Set("m_CoinDetector", coins).Fill();
        }

        /// <summary>Heavy_client: the phone's tilt steers, its button stomps.</summary>
        public static void BuildClient()
        {
            HeavyClientSceneContext context = ClientLevel.Root<HeavyClientSceneContext>("Heavy_client");
            ClientLevel.Part<HeavyNetworking>(context);
            ClientLevel.Part<HeavyClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<HeavyClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>The player (its references filled) on skates (tinted in its colour), standing upright with its feet a little into its capsule.</summary>
        private static void Player(HeavyPlayer player)
        {
            player.Fill();
            foreach (AvatarItemAttacher skate in player.GetComponentsInChildren<AvatarItemAttacher>(true))
            {
                skate.gameObject.AddComponent<PlayerColoredRenderer>();
            }
            ServerLevel.Upright(player);
        }

        /// <summary>A ball prefab: a body with a sphere of radius 0.5 holding T (tinted in its player's colour).</summary>
        private static T Ball<T>(string name) where T : Component
        {
            T ball = SceneKit.Template<T>(name);
            ball.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
            if (ball.GetComponent<Rigidbody>() == null)
            {
                ball.gameObject.AddComponent<Rigidbody>();
            }
            ball.gameObject.AddComponent<HeavySetRenderersPlayerColor>();
            return ball.Fill();
        }
    }
}
