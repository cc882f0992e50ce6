using System.Collections.Generic;
using Frantics.Core;
using Frantics.Flap;
using Frantics.Triggers;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Flap_server: a side-scroller in the plane z = 0, seen by the camera from +z, so that the
    /// screen's right is the world's -x, where each level runs: from a start platform along the
    /// camera's path, past the respawners' eggs, to the finish platform. One round layout a round,
    /// each holding one level.
    /// </summary>
    public static class Flap
    {
        private const int Rounds = 2;
        private const float LevelLength = 60f;
        private const float CameraDistance = 25f;

        public static void BuildServer()
        {
            FlapSceneContext context = ServerLevel.Root<FlapSceneContext>("Flap_server");
            ServerLevel.Part<FlapNetworking>(context);
            SceneKit.Make<FlapGameState>("FlapGameState", context.transform).Set("m_RoundLayouts", Layouts(context.transform)).Fill();
            // The game's own UI hears of a kill before the player manager takes the life: both count it on the player's data.
            ServerLevel.Part<FlapServerUI>(context);
            ServerLevel.Players<FlapPlayerManager, FlapPlayer, FlapAI>(context, false, null, Player, ai => ai
                .Set("m_MinButtonPressInterval", 0.4f).Set("m_MaxButtonPressInterval", 1.2f)
                .Set("m_BehindStressFactor", 0.05f).Set("m_AboveCenterStressFactor", 0.3f));
            Frantics.UIServer.UIServerGeneric ui = ServerLevel.Ui(context);
            ServerLevel.ControlTutorials(ui, "GyroSide", "FlapJetpack");
            ServerLevel.SabotageTutorial(ui);
            Camera(context);
            Walk.BuildFox(context.transform);
            SceneKit.Make<FlapTutorial>("FlapTutorial", context.transform).Set("m_PlaypenSpawnManager", Points("Playpen", context.transform, 4, new Vector3(0f, 4f, 0f))).Fill();
            ServerLevel.Part<FlapAIManager>(context);
            ServerLevel.Part<FlapServerSpecificAssets>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Flap_client: the phone's screens for the flight (its action button fires the jetpack), with the respawn message.</summary>
        public static void BuildClient()
        {
            FlapClientSceneContext context = ClientLevel.Root<FlapClientSceneContext>("Flap_client");
            ClientLevel.Part<FlapNetworking>(context);
            ClientLevel.Part<FlapClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<FlapClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>A player (tagged as one, which the level's boxes look for) with the ground checker under its feet.</summary>
        private static void Player(FlapPlayer player)
        {
            player.gameObject.tag = "Player";
            GameObject checker = SceneKit.Make<FlapGroundChecker>("GroundChecker", player.transform).gameObject;
            checker.transform.localPosition = new Vector3(0f, -0.5f, 0f);
            SceneKit.Box(checker, checker.transform.position, new Vector3(0.6f, 0.3f, 0.6f), true);
            player.Set("m_GroundChecker", checker.GetComponent<FlapGroundChecker>());
        }

        /// <summary>The camera controller on the main camera, its tracking shot seeing the plane from +z.</summary>
        private static void Camera(Component root)
        {
            FlapCameraController camera = SceneKit.Make<FlapCameraController>("FlapCameraController", root.transform);
            RelativeTrackingCameraModule tracking = Jog.Module<RelativeTrackingCameraModule>("TrackingCam", camera.transform)
                .Set("m_OffsetDirWorld", Vector3.forward).Set("m_OffsetDistance", CameraDistance);
            Place(tracking.transform);
            ModularCamera main = root.GetComponentInChildren<Camera>(true).gameObject.AddComponent<ModularCamera>();
            camera.Set("m_Camera", main).Set("m_TrackingCam", tracking);
            foreach (string module in new[] { "m_FoxCamera", "m_TutorialCam", "m_FinishLine" })
            {
                FixedCameraModule shot = Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform);
                Place(shot.transform);
                camera.Set(module, shot);
            }
            camera.Fill();
        }

        /// <summary>A shot's place in the scene: the side view of the levels' start.</summary>
        private static void Place(Transform shot)
        {
            shot.position = new Vector3(0f, 3f, CameraDistance);
            shot.rotation = Quaternion.Euler(0f, 180f, 0f);
        }

        /// <summary>The round layouts, each holding one level.</summary>
        private static RoundLayouts Layouts(Transform root)
        {
            RoundLayouts layouts = SceneKit.Make<RoundLayouts>("RoundLayouts", root);
            var rounds = new GameObject[Rounds];
            for (int i = 0; i < Rounds; i++)
            {
                rounds[i] = SceneKit.Make("Layout" + i, layouts.transform);
                Level(rounds[i].transform);
            }
            return layouts.Set("m_RoundLayouts", rounds).Fill();
        }

        /// <summary>
        /// A level: the start platform with the players' spawn points, the camera's path, the death
        /// boxes that ride with the camera, three respawners with an egg each, and the finish.
        /// </summary>
        private static void Level(Transform layout)
        {
            FlapLevel level = SceneKit.Make<FlapLevel>("Level", layout);
            Transform parent = level.transform;
            Ground("StartPlatform", parent, Vector3.zero);

            FlapAttachToCamera attach = SceneKit.Make<FlapAttachToCamera>("AttachToCamera", parent);
            foreach (string side in new[] { "m_LeftDeathBox", "m_RightDeathBox", "m_TopDeathBox", "m_BottomDeathBox" })
            {
                FlapDeathBox box = SceneKit.Make<FlapDeathBox>(side.Substring(2), attach.transform);
                SceneKit.Box(box.gameObject, Vector3.zero, side == "m_TopDeathBox" || side == "m_BottomDeathBox" ? new Vector3(60f, 2f, 4f) : new Vector3(2f, 40f, 4f), false);
                attach.Set(side, box);
            }

            FlapPathFollow path = SceneKit.Make<FlapPathFollow>("PathFollow", parent);
            path.transform.position = new Vector3(0f, 3f, 0f);
            var points = new List<Transform>();
            foreach (Vector3 point in new[] { new Vector3(-20f, 3f, 0f), new Vector3(-40f, 5f, 0f), new Vector3(-LevelLength, 3f, 0f) })
            {
                points.Add(SceneKit.Make("PathPoint", parent).transform);
                points[points.Count - 1].position = point;
            }
            path.Set("m_Path", points.ToArray());

            // Two pillars to fly past, one from the ground and one from the sky.
            SceneKit.Box(SceneKit.Make<FlapDeathBox>("LowPillar", parent).gameObject, new Vector3(-22f, -5f, 0f), new Vector3(2f, 10f, 4f), false);
            SceneKit.Box(SceneKit.Make<FlapDeathBox>("HighPillar", parent).gameObject, new Vector3(-42f, 14f, 0f), new Vector3(2f, 10f, 4f), false);
            Trap(parent, -30f);

            GameObject respawners = SceneKit.Make("Respawners", parent);
            for (int i = 1; i <= 3; i++)
            {
                Vector3 egg = new Vector3(-LevelLength * i / 4f, 3f, 0f);
                SceneKit.Make<FlapRespawner>("Respawner" + i, respawners.transform)
                    .Set("m_SpawnManager", SceneKit.Make<SpawnToSpawners>("EggSpawn", respawners.transform).Set("m_SpawnManagers", new SpawnManager[] { Points("EggPoint", respawners.transform, 1, egg) }))
                    .Set("m_EggAnimators", new[] { SceneKit.Make<Animator>("Egg", respawners.transform) })
                    .transform.position = egg;
            }

            Vector3 finishAt = new Vector3(-LevelLength - 4f, 0f, 0f);
            Ground("FinishGround", parent, finishAt);
            FlapFinishPlatform finish = SceneKit.Make<FlapFinishPlatform>("FinishPlatform", parent);
            SceneKit.Box(finish.gameObject, finishAt + new Vector3(0f, 2f, 0f), new Vector3(6f, 4f, 4f), true);
            var positions = new Transform[4];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = SceneKit.Make("Position" + i, finish.transform).transform;
                positions[i].position = finishAt + new Vector3(1.5f - i, 0.5f, 0f);
            }
            finish.Set("m_Positions", positions).Fill();

            level.Set("m_AttachToCamera", attach).Set("m_PathFollower", path).Set("m_RespawnersBase", respawners)
                .Set("m_SpawnManager", Points("PlayerSpawns", parent, 4, new Vector3(0f, 0.5f, 0f)))
                .Set("m_AITargetParent", Points("AITargets", parent, 4, new Vector3(0f, 4f, 0f)).transform)
                .Fill();
        }

        /// <summary>
        /// A chestnut trap between the pillars: the column that the players fly through (a trigger
        /// condition) sets off its actions, the trap's activator, which credits the player with the
        /// chestnuts in its box, and the breaking of the joints that the chestnuts hang from.
        /// </summary>
        private static void Trap(Transform parent, float x)
        {
            BaseCondition column = SceneKit.Make<BaseCondition>("TrapTrigger", parent);
            SceneKit.Box(column.gameObject, new Vector3(x, 6f, 0f), new Vector3(2f, 12f, 4f), true);
            FlapTrapActivator trap = SceneKit.Make<FlapTrapActivator>("Trap", parent);
            var actions = new List<BaseAction> { trap.Set("trigger", SceneKit.Box(trap.gameObject, new Vector3(x, 13f, 0f), new Vector3(6f, 2f, 4f), true)) };
            for (int i = -1; i <= 1; i++)
            {
                FlapStunObject chestnut = SceneKit.Make<FlapStunObject>("Chestnut", trap.transform).Set("m_SpeedThreshold", 2f);
                SceneKit.Box(chestnut.gameObject, new Vector3(x + 2f * i, 13f, 0f), Vector3.one * 0.8f, false);
                chestnut.gameObject.AddComponent<Rigidbody>();
                actions.Add(SceneKit.Make<BreakJointAction>("BreakJoint", trap.transform).Set("joint", chestnut.gameObject.AddComponent<FixedJoint>()));
            }
            column.actions = actions.ToArray();
        }

        /// <summary>A spawner handing out its child points: count points a unit apart along x, centred on at.</summary>
        private static SpawnToFreeChildPoint Points(string name, Transform parent, int count, Vector3 at)
        {
            SpawnToFreeChildPoint spawner = SceneKit.Make<SpawnToFreeChildPoint>(name, parent);
            for (int i = 0; i < count; i++)
            {
                SceneKit.Make("Point" + i, spawner.transform).transform.position = at + new Vector3((count - 1) / 2f - i, 0f, 0f);
            }
            return spawner;
        }

        /// <summary>A platform's ground, its top at the height of at.</summary>
        private static void Ground(string name, Transform parent, Vector3 at)
        {
            GameObject ground = SceneKit.Make(name, parent);
            ground.tag = "Ground";
            SceneKit.Box(ground, at + new Vector3(0f, -1f, 0f), new Vector3(8f, 2f, 4f), false);
        }
    }
}
