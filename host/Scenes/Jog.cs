using System.Collections.Generic;
using Frantics.Jog;
using Frantics.TheFox;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Jog_server: the run along six lanes. The lanes and the players ride on the movement frame;
    /// each round's level (a stretch ending in a finish line) waits inactive in the scene until its
    /// round switches it on.
    /// </summary>
    public static class Jog
    {
        private const int Lanes = 6;
        private const int Rounds = 3;
        private const float RoundLength = 100f;

        public static void BuildServer()
        {
            JogSceneContext context = ServerLevel.Root<JogSceneContext>("Jog_server");
            ServerLevel.Part<JogNetworking>(context);
            JogPlayerMovementFrame frame = SceneKit.Make<JogPlayerMovementFrame>("PlayerMovementFrame", context.transform);
            JogLaneManager lanes = LaneManager(frame.transform);
            context.Set("m_PlayerMovementFrame", frame)
                .Set("m_LaneManager", lanes)
                .Set("m_ObstacleManagerStatic", ObstacleManager(context.transform))
                .Set("m_GridManager", ServerLevel.Part<JogTurboGridManager>(context))
                .Set("m_CoinSpawner", ServerLevel.Part<JogCoinSpawner>(context));
            ServerLevel.Part<JogGameState>(context);
            ServerLevel.Players<JogPlayerManager, JogPlayer, JogAI>(context, false, manager => manager.Set("m_PlayerSpawnManager", Spawns(manager.transform, lanes)));
            ServerLevel.ControlTutorials(ServerLevel.Ui<JogServerUI>(context), "FriendlessRunner_Jump", "FriendlessRunner_AirControl");
            JogCameraController camera = SceneKit.Make<JogCameraController>("JogCameraController", context.transform);
            foreach (string module in new[] { "m_IntroFoxNearModule", "m_IntroFoxFarModule", "m_GameCamera" })
            {
                camera.Set(module, Module<RelativeTrackingCameraModule>(module.Substring(2), camera.transform));
            }
            FadeOverlayAdditiveModule fade = Module<FadeOverlayAdditiveModule>("FadeModule", camera.transform);
            SceneKit.Make<Canvas>("FadeCanvas", fade.transform).gameObject.AddComponent<UnityEngine.UI.Image>();
            camera.Set("m_FadeModule", fade).Set("m_FollowObject", SceneKit.Make("FollowObject", frame.transform)).Fill();
            Walk.BuildFox(context.transform);
            context.GetComponentInChildren<FoxDramaController>(true).gameObject.AddComponent<FoxItemsAttacher>();
            ServerLevel.Part<JogServerSpecificAssets>(context);
            ServerLevel.Part<JogTutorialManager>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Jog_client: the phone's swipe area (lanes left and right, jump up, slide down) and the generic screens.</summary>
        public static void BuildClient()
        {
            JogClientSceneContext context = ClientLevel.Root<JogClientSceneContext>("Jog_client");
            ClientLevel.Part<JogNetworking>(context);
            ClientLevel.Part<JogClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<JogClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>A camera module set up in the scene (marked initialised there), its references filled.</summary>
        public static T Module<T>(string name, Transform parent) where T : BaseCameraModule
        {
            return SceneKit.Make<T>(name, parent).Set("b_InitialisedInInspector", true).Fill();
        }

        /// <summary>Six lanes side by side, one unit apart, each with the point its player stands on.</summary>
        private static JogLaneManager LaneManager(Transform frame)
        {
            JogLaneManager manager = SceneKit.Make<JogLaneManager>("LaneManager", frame);
            var lanes = new List<JogLane>();
            for (int i = 0; i < Lanes; i++)
            {
                JogLane lane = SceneKit.Make<JogLane>("Lane" + i, manager.transform);
                lane.transform.localPosition = new Vector3(i - (Lanes - 1) / 2f, 0f, 0f);
                lanes.Add(lane.Set("m_PlayerTransform", SceneKit.Make("PlayerPoint", lane.transform).transform));
            }
            return manager.Set("m_Lanes", lanes);
        }

        /// <summary>One spawn point per lane (its index is the lane id); n players take the n middle lanes.</summary>
        private static SpawnInLane Spawns(Transform parent, JogLaneManager lanes)
        {
            SpawnInLane spawns = SceneKit.Make<SpawnInLane>("PlayerSpawns", parent);
            for (int i = 0; i < Lanes; i++)
            {
                object entry = SceneKit.AddEntry(spawns, "m_LaneSpawnpoints");
                var counts = new List<int>();
                for (int n = 1; n <= Lanes; n++)
                {
                    int first = (Lanes - n) / 2;
                    if (i >= first && i < first + n)
                    {
                        counts.Add(n);
                    }
                }
                entry.Set("Lane", lanes.GetLaneByIndex(i)).Set("PlayerCount", counts);
            }
            return spawns;
        }

        /// <summary>The tutorial stretch and one stretch per round, each an inactive level in the scene ending in its finish line.</summary>
        private static JogObstacleManagerStatic ObstacleManager(Transform root)
        {
            JogObstacleManagerStatic manager = SceneKit.Make<JogObstacleManagerStatic>("ObstacleManagerStatic", root);
            manager.Set("m_TutorialRound", Level("TutorialLevel", manager.transform, true));
            for (int round = 0; round < Rounds; round++)
            {
                object levels = SceneKit.AddEntry(manager, "m_RoundPrefabs");
                levels.Set("Levels", new List<GameObject> { Level("Round" + round + "Level", manager.transform, false).gameObject });
            }
            return manager;
        }

        /// <summary>
        /// A stretch with its finish line; the tutorial's has, before that, the zones where the practice
        /// teaches jumping (a long one, which the players must jump in), jumping again, moving across
        /// the lanes and climbing on each other.
        /// </summary>
        private static JogRound Level(string name, Transform parent, bool tutorial)
        {
            GameObject level = SceneKit.Make(name, parent);
            level.SetActive(false);
            JogFinishLine finish = SceneKit.Make<JogFinishLine>("FinishLine", level.transform).Set("m_TutorialFinish", tutorial);
            Zone(finish.gameObject, RoundLength, 1f);
            if (tutorial)
            {
                foreach ((JogTutorialManager.ETutorialStep step, float z, float depth) in new[]
                {
                    (JogTutorialManager.ETutorialStep.StartJump, 20f, 8f), (JogTutorialManager.ETutorialStep.SecondJump, 40f, 1f),
                    (JogTutorialManager.ETutorialStep.AirControl, 55f, 1f), (JogTutorialManager.ETutorialStep.PiggyBack, 70f, 1f),
                })
                {
                    Zone(SceneKit.Make<JogTutorialSectionTrigger>(step + "Trigger", level.transform).Set("m_TutorialStep", step).gameObject, z, depth);
                }
            }
            JogRound round = level.AddComponent<JogRound>();
            round.m_Finishline = finish.gameObject;
            round.m_Elevations = new JogElevation[0];
            return round;
        }

        /// <summary>A trigger across every lane and row, at z along the run, depth deep.</summary>
        private static void Zone(GameObject go, float z, float depth)
        {
            go.transform.position = new Vector3(0f, 0f, z);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(Lanes, JogLane.MAX_ROWS, depth);
            box.center = new Vector3(0f, JogLane.MAX_ROWS / 2f, depth / 2f);
        }
    }
}
