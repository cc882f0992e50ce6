using System.Collections.Generic;
using Dreamteck.Splines;
using Frantics;
using Frantics.Bike;
using Frantics.TheFox;
using GalvoNor.AI;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Bike_server: riders on a closed track (a stadium of two straights and two bends), with kill
    /// zones where the road ends, and the tutorial's straight practice road with its three steps
    /// (a trigger across the road and a gate behind each).
    /// </summary>
    public static class Bike
    {
        private const float Straight = 20f;
        private const float Bend = 12f;
        private const float TutorialRoadZ = 100f;
        private static readonly float[] s_TutorialSteps = { -30f, -5f, 20f };

        public static void BuildServer()
        {
            BikeServerSceneContext context = ServerLevel.Root<BikeServerSceneContext>("Bike_server");
            ServerLevel.Part<BikeNetworking>(context);
            SpawnInLine spawner = SceneKit.Make<SpawnInLine>("PlayerSpawner", context.transform).Set("m_LineLength", 4f);
            Track(context.transform, spawner);
            ServerLevel.Part<BikeGameState>(context);
            ServerLevel.Players<BikePlayerManager, BikePlayer, BaseAI>(context, false,
                manager => manager.Set("m_PlayerSpawnManager", spawner),
                player => player.gameObject.AddComponent<BikeTrailSpawner>().Set("m_Pool", TrailPool(player.transform)));
            ServerLevel.ControlTutorials(ServerLevel.Ui<BikeServerUI>(context), "Control", "Control2");
            Camera(context.transform);
            Walk.BuildFox(context.transform);
            context.GetComponentInChildren<FoxDramaController>(true).gameObject.AddComponent<FoxItemsAttacher>();
            Tutorial(context.transform);
            KillZones(context.transform);
            FastTracks(context.transform);
            context.gameObject.SetActive(true);
        }

        /// <summary>Bike_client: the phone's screens for the race (its action button is held to ride).</summary>
        public static void BuildClient()
        {
            BikeClientSceneContext context = ClientLevel.Root<BikeClientSceneContext>("Bike_client");
            ClientLevel.Part<BikeNetworking>(context);
            ClientLevel.Part<BikeClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<BikeClientUI>());
            context.gameObject.SetActive(true);
        }

        /// <summary>The track manager with its two tracks (0: the tutorial's road, 1: the race track), their starts and spawn points.</summary>
        private static void Track(Transform root, SpawnInLine spawner)
        {
            BikeTrackManager manager = SceneKit.Make<BikeTrackManager>("TrackManager", root);
            var tutorialRoad = new[] { new Vector3(-60f, 0f, TutorialRoadZ), new Vector3(-20f, 0f, TutorialRoadZ), new Vector3(20f, 0f, TutorialRoadZ), new Vector3(60f, 0f, TutorialRoadZ) };
            manager.Set("m_AvailableTracks", new[] { Spline("TutorialTrack", manager.transform, tutorialRoad, false), Spline("RaceTrack", manager.transform, Stadium(), true) })
                .Set("m_StartPositionsForTracks", new[] { 0f, 0f })
                .Set("m_TrackSpawnPoints", new[] { SpawnPoints(0.0), SpawnPoints(0.0, 0.25, 0.5, 0.75) })
                .Set("m_PlayerSpawner", spawner)
                .Fill();
        }

        /// <summary>The race track's middle line, driven anticlockwise from the start of the near straight.</summary>
        private static Vector3[] Stadium()
        {
            var points = new List<Vector3>();
            for (int side = 0; side < 2; side++)
            {
                float sign = side == 0 ? 1f : -1f;
                for (int i = 0; i < 5; i++)
                {
                    points.Add(new Vector3(sign * (i * 10f - Straight), 0f, -sign * Bend));
                }
                for (int i = 1; i <= 5; i++)
                {
                    float angle = (-90f + 30f * i) * Mathf.Deg2Rad;
                    points.Add(new Vector3(sign * (Straight + Bend * Mathf.Cos(angle)), 0f, sign * Bend * Mathf.Sin(angle)));
                }
            }
            return points.ToArray();
        }

        private static SplineComputer Spline(string name, Transform parent, Vector3[] points, bool closed)
        {
            var splinePoints = new SplinePoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                splinePoints[i] = new SplinePoint(points[i]);
            }
            return SceneKit.Make<SplineComputer>(name, parent).Set("m_Points", splinePoints).Set("m_Closed", closed);
        }

        private static TrackSpawnPoint SpawnPoints(params double[] percentages)
        {
            var spawnPoints = new TrackSpawnPoint { SpawnPositions = new SpawnPoint[percentages.Length] };
            for (int i = 0; i < percentages.Length; i++)
            {
                spawnPoints.SpawnPositions[i] = new SpawnPoint { SpawnPosition = percentages[i] };
            }
            return spawnPoints;
        }

        /// <summary>The pool of a rider's trail parts, on the rider.</summary>
        private static ObjectPool TrailPool(Transform rider)
        {
            GameObject part = SceneKit.Prefab<BikeTrailPart>("TrailPart").gameObject;
            return SceneKit.Make<ObjectPool>("TrailPool", rider).Set("m_Prefab", part);
        }

        /// <summary>The camera controller with its shots: tracking ones for the race, the start line, the tutorial's drive and the winners.</summary>
        private static void Camera(Transform root)
        {
            BikeCameraController camera = SceneKit.Make<BikeCameraController>("BikeCameraController", root);
            foreach (string module in new[] { "m_TrackingCamera", "m_StartLineTrackingCamera", "m_TutorialDriveCamera", "m_WinCamera" })
            {
                camera.Set(module, Jog.Module<RelativeTrackingCameraModule>(module.Substring(2), camera.transform));
            }
            foreach (string module in new[] { "m_StartLineCamera", "m_TutorialLineStartCamera", "m_TutorialLineEndCamera", "m_FoxCamera" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            camera.Fill();
        }

        /// <summary>
        /// The tutorial with its steps on the practice road: at each step a trigger across the road
        /// and, a little behind it, the gate that the step opens (its animator holds the bar).
        /// </summary>
        private static void Tutorial(Transform root)
        {
            BikeTutorial tutorial = SceneKit.Make<BikeTutorial>("BikeTutorial", root);
            var triggers = new BikeTutorialTrigger[s_TutorialSteps.Length];
            var gates = new GameObject[s_TutorialSteps.Length];
            for (int i = 0; i < s_TutorialSteps.Length; i++)
            {
                triggers[i] = SceneKit.Make<BikeTutorialTrigger>("TutorialTrigger" + i, tutorial.transform).Set("m_Stage", (TutorialStage)i);
                SceneKit.Box(triggers[i].gameObject, new Vector3(s_TutorialSteps[i], 0f, TutorialRoadZ), new Vector3(1f, 4f, 8f), true);
                gates[i] = SceneKit.Make("TutorialGate" + i, tutorial.transform);
                Animator bar = SceneKit.Make<Animator>("Bar", gates[i].transform);
                SceneKit.Box(SceneKit.Make("Collider", bar.transform), new Vector3(i == 0 ? -57f : s_TutorialSteps[i - 1] + 3f, 0f, TutorialRoadZ), new Vector3(0.5f, 2f, 8f), false);
            }
            tutorial.Set("m_TutorialTriggers", triggers).Set("m_TutorialGates", gates).Fill();
        }

        /// <summary>A boost pad across the road early on each straight (the track manager switches them on a while after the start).</summary>
        private static void FastTracks(Transform root)
        {
            for (int side = 0; side < 2; side++)
            {
                float sign = side == 0 ? 1f : -1f;
                FastTrack pad = SceneKit.Make<FastTrack>("FastTrack" + side, root).Fill();
                SceneKit.Box(pad.gameObject, new Vector3(-sign * 11f, 0f, -sign * Bend), new Vector3(6f, 4f, 8f), true);
            }
        }

        /// <summary>The ground beyond the road's edges, where a rider who leaves the track falls: beside the straights, beyond the bends and the infield.</summary>
        private static void KillZones(Transform root)
        {
            float outer = Bend + 4f;
            var zones = new[]
            {
                (new Vector3(0f, 0f, -outer - 5f), new Vector3(90f, 4f, 10f)),
                (new Vector3(0f, 0f, outer + 5f), new Vector3(90f, 4f, 10f)),
                (new Vector3(Straight + outer + 5f, 0f, 0f), new Vector3(10f, 4f, 2f * outer)),
                (new Vector3(-Straight - outer - 5f, 0f, 0f), new Vector3(10f, 4f, 2f * outer)),
                (Vector3.zero, new Vector3(2f * Straight, 4f, 2f * (Bend - 4f))),
            };
            for (int i = 0; i < zones.Length; i++)
            {
                SceneKit.Box(SceneKit.Make<BikeKillTrigger>("KillZone" + i, root).gameObject, zones[i].Item1, zones[i].Item2, true);
            }
        }
    }
}
