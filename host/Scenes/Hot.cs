using System.Collections.Generic;
using Frantics.Avatars;
using Frantics.Hot;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Hot_server: the garage with its assembly platform, where the claw hands out vehicle parts,
    /// and, to its right, the race: the round's track sections wait inactive until the track
    /// manager lays them end to end from the start line. The race runs in the XY plane (2D
    /// physics), on ground of the "GameplayGround" layer; the practice stretch lies apart below.
    /// </summary>
    public static class Hot
    {
        private const string Ground = "GameplayGround";

        /// <summary>The vehicles' layer: the project's collision settings keep vehicles from colliding with each other.</summary>
        private const string Vehicle = "Vehicle";

        /// <summary>How deep the ground's blocks are, and how much lower each track section starts than the last one ends.</summary>
        private const float Depth = 2f;
        private const float Step = 0.02f;

        /// <summary>How high over the ground the spawn points stand, so the wheels start clear of it.</summary>
        private const float SpawnHeight = 1.2f;
        private static readonly Vector3 s_PracticeStart = new Vector3(-100f, -50f, 0f);

        public static void BuildServer()
        {
            HotSceneContext context = ServerLevel.Root<HotSceneContext>("Hot_server");
            ServerLevel.Part<HotNetworking>(context);
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(Vehicle), LayerMask.NameToLayer(Vehicle));
            Parts(context.transform);
            HotTrackManager tracks = Tracks(context.transform);
            Transform finish = SceneKit.Make("FinishLightbulbs", context.transform).transform;
            SceneKit.Make<HotGameState>("HotGameState", context.transform)
                .Set("m_TrackManager", tracks)
                .Set("m_RaceStartPos", SceneKit.Make("RaceStart", context.transform).transform)
                .Set("m_FinishLightbulbs", Bulbs(finish))
                .Fill();
            HotAssembleVehicleManager assemble = Assembly(context.transform);
            ServerLevel.Players<HotPlayerManager, HotPlayer, HotAI>(context, false, manager => manager
                .Set("m_AssembleManager", assemble)
                .Set("m_PlayerLanes3Players", Lanes("Lanes3", manager.transform, 3, Vector3.zero))
                .Set("m_PlayerLanes4Players", Lanes("Lanes4", manager.transform, 4, Vector3.zero))
                .Set("m_TutorialPlayerLanes3Players", Lanes("TutorialLanes3", manager.transform, 3, s_PracticeStart))
                .Set("m_TutorialPlayerLanes4Players", Lanes("TutorialLanes4", manager.transform, 4, s_PracticeStart))
                .Set("m_PlayerSpawnManager", Points("PlayerSpawns", manager.transform, 4, new Vector3(-16f, 0f, 0f), 3f))
                .Set("m_PlayerPrefab", PlayerPrefab()));
            Frantics.UIServer.UIServerGeneric genericUi = ServerLevel.Ui<HotServerUI>(context, ui => ui
                .Set("m_AssembleAvatarWidgetSpawn3Players", Points("AssembleWidgets3", ui.transform, 3, new Vector3(-300f, -200f, 0f), 300f))
                .Set("m_AssembleAvatarWidgetSpawn4Players", Points("AssembleWidgets4", ui.transform, 4, new Vector3(-450f, -200f, 0f), 300f))
                .Set("m_StartLineAvatarWidgetSpawn3Players", Points("StartLineWidgets3", ui.transform, 3, new Vector3(-600f, 200f, 0f), 0f, -100f))
                .Set("m_StartLineAvatarWidgetSpawn4Players", Points("StartLineWidgets4", ui.transform, 4, new Vector3(-600f, 250f, 0f), 0f, -100f)));
            TutorialAnimations(genericUi.Setting);
            Camera(context.transform);
            Walk.BuildFox(context.transform);
            ServerLevel.Part<HotServerSpecificAssets>(context);
            ServerLevel.Part<HotPoolManager>(context);
            Tutorial(context.transform);
            context.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hot_client: the phone's gift choice (the generic player choice, with the part shown) and
        /// the speeder (the action button, or a button that fills while it is held).
        /// </summary>
        public static void BuildClient()
        {
            HotClientSceneContext context = ClientLevel.Root<HotClientSceneContext>("Hot_client");
            ClientLevel.Part<HotNetworking>(context);
            ClientLevel.Part<HotClientManager>(context);
            Frantics.UI.PressButton progressButton = SceneKit.Template<Frantics.UI.PressButton>("ProgressButton");
            progressButton.gameObject.AddComponent<ButtonFillController>().Fill();
            ClientLevel.Ui(context, ClientLevel.Specific<HotClientUI>(ui => ui
                .Set("m_Rules", Resources.Load<HotRules>("Rules/HotRules"))
                .Set("m_ProgressButtonPrefab", progressButton.Fill())));
            context.gameObject.SetActive(true);
        }

        #region Vehicle parts

        /// <summary>
        /// The part manager with one prefab per part type: frames with their attach points, engines
        /// fixed to the frame, wheels on hinges, boost items. Bodies wait kinematic until the race
        /// switches physics on.
        /// </summary>
        private static void Parts(Transform root)
        {
            var frames = new List<HotVehicleFrame>();
            foreach (HotVehicleFrame.FrameType type in System.Enum.GetValues(typeof(HotVehicleFrame.FrameType)))
            {
                frames.Add(Frame(type));
            }
            var engines = new List<HotVehicleEngine>
            {
                Engine(HotVehicleEngine.EngineType.DRIVE_STANDARD, HotVehicleEngine.PropulsionType.DRIVE, AudioList.Sounds.HOT_MOTOR_NORMAL, -1000f, 30f),
                Engine(HotVehicleEngine.EngineType.OLD, HotVehicleEngine.PropulsionType.DRIVE, AudioList.Sounds.HOT_MOTOR_OLD, -800f, 20f),
                Engine(HotVehicleEngine.EngineType.DIESEL, HotVehicleEngine.PropulsionType.DRIVE, AudioList.Sounds.HOT_MOTOR_DIESEL, -900f, 60f),
                Engine(HotVehicleEngine.EngineType.JET, HotVehicleEngine.PropulsionType.PUSH_FORCE, AudioList.Sounds.HOT_MOTOR_JET, 0f, 10f),
                Engine(HotVehicleEngine.EngineType.PROPELLOR, HotVehicleEngine.PropulsionType.PUSH_FORCE, AudioList.Sounds.HOT_PROPELLOR, 0f, 9f),
                Engine(HotVehicleEngine.EngineType.SPRING, HotVehicleEngine.PropulsionType.SPRING, AudioList.Sounds.HOT_MOTOR_NORMAL, 0f, 8f),
            };
            var wheels = new List<HotVehicleWheel>
            {
                Wheel(HotVehicleWheel.WheelsType.STANDARD_WHEEL, 0.5f, HotTrackGround.ElementType.NORMAL),
                Wheel(HotVehicleWheel.WheelsType.SQUARE_WHEEL, 0.45f, HotTrackGround.ElementType.NORMAL),
                Wheel(HotVehicleWheel.WheelsType.BIG_WHEEL, 0.65f, HotTrackGround.ElementType.NORMAL),
                Wheel(HotVehicleWheel.WheelsType.SKI, 0.4f, HotTrackGround.ElementType.ICE),
                Wheel(HotVehicleWheel.WheelsType.BOUNCY_WHEEL, 0.55f, HotTrackGround.ElementType.NORMAL),
                Wheel(HotVehicleWheel.WheelsType.CART_WHEEL, 0.5f, HotTrackGround.ElementType.ASPHALT),
                Wheel(HotVehicleWheel.WheelsType.SPIKY_WHEEL, 0.5f, HotTrackGround.ElementType.SNOW),
            };
            var boosts = new List<HotVehicleBoostItem>
            {
                Boost<HotVehicleBoostItem>(HotVehicleBoostItem.BoostItemType.DEFAULT),
                Boost<HotVehiclePointyHatBoostItem>(HotVehicleBoostItem.BoostItemType.POINTY_HAT),
            };
            SceneKit.Make<HotPartManager>("HotPartManager", root)
                .Set("m_FramePrefabs", frames)
                .Set("m_EnginePrefabs", engines)
                .Set("m_WheelPrefabs", wheels)
                .Set("m_BoostItemPrefabs", boosts)
                .Fill();
        }

        private static HotVehicleFrame Frame(HotVehicleFrame.FrameType type)
        {
            HotVehicleFrame frame = Part<HotVehicleFrame>("Frame_" + type, true);
            frame.GetComponent<Rigidbody2D>().drag = 1f;
            frame.gameObject.AddComponent<PolygonCollider2D>().points = Box(2.4f, 0.6f, Vector2.zero);
            var head = SceneKit.Make<PolygonCollider2D>("Head", frame.transform);
            head.gameObject.layer = frame.gameObject.layer;
            head.points = Box(0.5f, 0.5f, new Vector2(0f, 1.4f));
            return frame.Set("m_Type", type)
                .Set("m_HeadCollider", head)
                .Set("m_EnginePoint", Point("EnginePoint", frame.transform, new Vector3(-1.1f, 0.4f, 0f)))
                .Set("m_DriveWheelPoint", Point("DriveWheelPoint", frame.transform, new Vector3(-0.9f, -0.4f, 0f)))
                .Set("m_SupportWheelPoint", Point("SupportWheelPoint", frame.transform, new Vector3(0.9f, -0.4f, 0f)))
                .Set("m_BoostItemPoint", Point("BoostItemPoint", frame.transform, new Vector3(0f, 1.8f, 0f)))
                .Set("m_AvatarSeat", Point("AvatarSeat", frame.transform, new Vector3(0f, 0.3f, 0f)))
                .Fill();
        }

        /// <summary>
        /// A drive engine's motor turns the drive wheel (clockwise, in degrees a second) with the
        /// given torque; the others push along the frame with the given force (the spring up and
        /// forward, at once).
        /// </summary>
        private static HotVehicleEngine Engine(HotVehicleEngine.EngineType type, HotVehicleEngine.PropulsionType propulsion, AudioList.Sounds sound, float motorSpeed, float force)
        {
            HotVehicleEngine engine = Part<HotVehicleEngine>("Engine_" + type, true);
            engine.gameObject.AddComponent<FixedJoint2D>();
            bool drive = propulsion == HotVehicleEngine.PropulsionType.DRIVE;
            var stats = new HotVehicleEngine.EngineStats
            {
                PropulsionType = propulsion,
                SoundsId = sound,
                MotorSpeed = motorSpeed,
                MaxMotorTorque = drive ? force : 0f,
                PushForce = drive ? 0f : force,
                PushForceAngle = propulsion == HotVehicleEngine.PropulsionType.SPRING ? 45f : 0f,
                PushCurve = new AnimationCurve(),
                Cooldown = 1f,
            };
            return engine.Set("m_Type", type).Set("m_Stats", stats).Fill();
        }

        /// <summary>A wheel of the given size whose motor grips half as well again on its favourite ground.</summary>
        private static HotVehicleWheel Wheel(HotVehicleWheel.WheelsType type, float radius, HotTrackGround.ElementType favourite)
        {
            HotVehicleWheel wheel = Part<HotVehicleWheel>("Wheel_" + type, true);
            wheel.gameObject.AddComponent<HingeJoint2D>();
            wheel.gameObject.AddComponent<CircleCollider2D>().radius = radius;
            var stats = new HotVehicleWheel.WheelStats();
            foreach (HotVehicleWheel.WheelElementModifier modifier in stats.ElementModifiers)
            {
                modifier.ParticlesSystems = new ParticleList.ParticleSystems[0];
                modifier.MotorModifier = modifier.Element == favourite ? 1.5f : 1f;
            }
            return wheel.Set("m_Type", type).Set("m_Stats", stats).Fill();
        }

        private static HotVehicleBoostItem Boost<T>(HotVehicleBoostItem.BoostItemType type) where T : HotVehicleBoostItem
        {
            return Part<T>("BoostItem_" + type, false).Set("m_Type", type).Fill();
        }

        /// <summary>A part prefab on the vehicles' layer with its visuals, and its body (kinematic, as on the platform) if it has one.</summary>
        private static T Part<T>(string name, bool body) where T : Component
        {
            T part = SceneKit.Template<T>(name);
            part.gameObject.layer = LayerMask.NameToLayer(Vehicle);
            if (body)
            {
                part.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            }
            part.Set("m_Visuals", SceneKit.Make<MeshRenderer>("Visuals", part.transform).transform);
            return part;
        }

        #endregion

        #region Garage

        /// <summary>The player template: a vehicle player whose own body never falls (the vehicle's bodies race), its spring animated.</summary>
        private static GameObject PlayerPrefab()
        {
            HotPlayer player = SceneKit.Template<HotPlayer>();
            player.m_Spring = SceneKit.Make<Animator>("Spring", player.transform).gameObject;
            player.GetComponent<Rigidbody>().isKinematic = true;
            return player.Fill().gameObject;
        }

        /// <summary>The platform's spots (3 or 4 side by side, left of the start line) and the claw above them.</summary>
        private static HotAssembleVehicleManager Assembly(Transform root)
        {
            HotAssembleVehicleManager manager = SceneKit.Make<HotAssembleVehicleManager>("HotAssembleVehicleManager", root);
            Transform claw = SceneKit.Make("Claw", manager.transform).transform;
            return manager
                .Set("m_3PlayerSpawn", Points("Spots3", manager.transform, 3, new Vector3(-15f, 0f, 0f), 3.5f))
                .Set("m_4PlayerSpawn", Points("Spots4", manager.transform, 4, new Vector3(-16f, 0f, 0f), 3f))
                .Set("m_PartSign", claw)
                .Set("m_PartSignPartAttachPoint", Point("AttachPoint", claw, new Vector3(0f, -0.5f, 0f)))
                .Set("m_SignInitialPos", Point("SignRest", manager.transform, new Vector3(-11.5f, 4f, 0f)))
                .Fill();
        }

        /// <summary>A player's lane per seat (coloured, with the gate animator), one unit apart in depth.</summary>
        private static Transform Lanes(string name, Transform parent, int count, Vector3 start)
        {
            Transform lanes = SceneKit.Make(name, parent).transform;
            lanes.position = start;
            for (int i = 0; i < count; i++)
            {
                PlayerColoredRenderer lane = SceneKit.Make<PlayerColoredRenderer>("Lane" + i, lanes);
                lane.transform.localPosition = new Vector3(0f, 0f, i);
                SceneKit.Make<Animator>("Gate", lane.transform);
                lane.Fill();
            }
            return lanes;
        }

        private static HotLightBulbController Bulbs(Transform parent)
        {
            var bulbs = new List<Renderer>();
            for (int i = 0; i < 6; i++)
            {
                bulbs.Add(SceneKit.Make<MeshRenderer>("Bulb" + i, parent));
            }
            return SceneKit.Make<HotLightBulbController>("Lightbulbs", parent).Set("m_Bulbs", bulbs).Fill();
        }

        #endregion

        #region Track

        /// <summary>
        /// The track sections: the start (with the spawn points), sections A (each with a twisted
        /// variant), B and C, the end (with the finish), and the wall behind the start line.
        /// </summary>
        private static HotTrackManager Tracks(Transform root)
        {
            HotTrackManager manager = SceneKit.Make<HotTrackManager>("HotTrackManager", root);
            Transform t = manager.transform;
            var tracksA = new List<HotTrackManager.TrackWithTwists>();
            for (int i = 0; i < 2; i++)
            {
                tracksA.Add(new HotTrackManager.TrackWithTwists
                {
                    Track = Track("TrackA" + i, t, 30f, HotTrackGround.ElementType.ASPHALT),
                    TrackTwists = new[] { Track("TrackA" + i + "Twist", t, 30f, HotTrackGround.ElementType.ICE) },
                });
            }
            HotTrack start = Track("StartTrack", t, 12f, HotTrackGround.ElementType.NORMAL);
            start.Set("m_Spawn", Points("Spawn", start.transform, 4, new Vector3(2f, SpawnHeight, 0f), 0f, 0f, 1f));
            HotTrack end = Track("EndTrack", t, 12f, HotTrackGround.ElementType.NORMAL);
            end.Set("m_FinishPos", Point("Finish", end.transform, new Vector3(6f, 0f, 0f)));
            GameObject wall = SceneKit.Make("InvisibleWall", t);
            wall.AddComponent<PolygonCollider2D>().points = Box(1f, 20f, new Vector2(-0.5f, 10f));
            wall.SetActive(false);
            return manager.Set("m_TracksAWithTwists", tracksA.ToArray())
                .Set("m_TracksB", new[] { Track("TrackB0", t, 25f, HotTrackGround.ElementType.SNOW), Track("TrackB1", t, 25f, HotTrackGround.ElementType.NORMAL) })
                .Set("m_TracksC", new[] { Track("TrackC0", t, 25f, HotTrackGround.ElementType.UPHILL) })
                .Set("m_StartTrack", start)
                .Set("m_EndTrack", end)
                .Set("m_InvisibleWall", wall)
                .Fill();
        }

        /// <summary>
        /// A flat section of the given length and ground, waiting inactive: its start marker at its
        /// origin, its end marker at its length and a step lower (so the next section's ground is
        /// met from above, not by its end); one second of race time per 3 units.
        /// </summary>
        private static HotTrack Track(string name, Transform parent, float length, HotTrackGround.ElementType element)
        {
            GameObject go = SceneKit.Make(name, parent);
            go.SetActive(false);
            HotTrack track = go.AddComponent<HotTrack>();
            GroundStrip("Ground", go.transform, Vector3.zero, length, element);
            return track.Set("m_StartPositionObject", Point("TrackStartPosition", go.transform, Vector3.zero))
                .Set("m_EndPositionObject", Point("TrackEndPosition", go.transform, new Vector3(length, -Step, 0f)))
                .Set("m_AllowedTime", length / 3f)
                .Set("m_MaxCoinRows", 0);
        }

        /// <summary>Ground of the given element: an edge along the top of the section and down its ends (round a block of ground), on the ground layer.</summary>
        private static HotTrackGround GroundStrip(string name, Transform parent, Vector3 position, float length, HotTrackGround.ElementType element)
        {
            HotTrackGround ground = SceneKit.Make<HotTrackGround>(name, parent);
            ground.transform.localPosition = position;
            ground.gameObject.layer = LayerMask.NameToLayer(Ground);
            ground.gameObject.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0f, -Depth), new Vector2(0f, 0f), new Vector2(length, 0f), new Vector2(length, -Depth) };
            return ground.Set("m_Element", element);
        }

        #endregion

        #region Camera and tutorial

        /// <summary>The camera with its shots: the platform, the race (tracking the drivers), the start line and the tutorial drive (animated), the results, the fox; and its idle sway.</summary>
        private static void Camera(Transform root)
        {
            HotCameraController camera = SceneKit.Make<HotCameraController>("HotCameraController", root);
            foreach (string module in new[] { "m_AssembleModule", "m_PrepareRaceModule", "m_RaceResultCamera", "m_FoxAssembleModule" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            foreach (string module in new[] { "m_StartLineModule", "m_TutorialDriveModule" })
            {
                FixedCameraModule animated = Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform);
                animated.gameObject.AddComponent<Animator>();
                SceneKit.Make("Target", animated.transform);
                camera.Set(module, animated);
            }
            // The idle sway over every shot is the start's additive module (the controller's EnableIdleMovement).
            camera.Set("m_StartAdditiveModule", Jog.Module<IdleMovementCameraModule>("IdleMovement", camera.transform));
            camera.Set("m_RaceModule", Jog.Module<RelativeTrackingCameraModule>("RaceModule", camera.transform)).Fill();
        }

        /// <summary>The practice stretch below the garage: its spawn points, its ground and the garage trigger at its end.</summary>
        private static void Tutorial(Transform root)
        {
            HotTutorial tutorial = SceneKit.Make<HotTutorial>("HotTutorial", root);
            Transform practice = SceneKit.Make("PracticeTrack", tutorial.transform).transform;
            practice.position = s_PracticeStart;
            GroundStrip("Ground", practice, new Vector3(-5f, 0f, 0f), 60f, HotTrackGround.ElementType.NORMAL);
            HotTutorialTrigger garage = SceneKit.Make<HotTutorialTrigger>("Garage", practice);
            PolygonCollider2D trigger = garage.gameObject.AddComponent<PolygonCollider2D>();
            trigger.points = Box(2f, 10f, new Vector2(40f, 5f));
            trigger.isTrigger = true;
            tutorial.Set("m_Spawn", Points("Spawn", practice, 4, new Vector3(0f, SpawnHeight, 0f), 0f, 0f, 1f))
                .Set("m_TutorialTrigger", garage)
                .Fill();
        }

        /// <summary>The tutorial's animations on the TV: the drive to the garage (a control animation) and the parts (a specific one).</summary>
        private static void TutorialAnimations(Frantics.UIServer.UIServerSettings settings)
        {
            foreach ((string list, string identifier) in new[] { ("m_ControlTutorial", "DriveToGarage"), ("m_SpecificTutorialAnimations", "Hot_ITems") })
            {
                SceneKit.AddEntry(settings, list).Set("Identifier", identifier).Set("SpriteChangeList", new List<Frantics.UIServer.TutorialAnimationSetup.SpriteChange>())
                    .Set("AnimationItemPrefab", SceneKit.Prefab<Frantics.UIServer.UITutorialAnimationItem>());
            }
        }

        #endregion

        #region Helpers

        /// <summary>Child spawn points under a new spawner, each step further along.</summary>
        private static SpawnToFreeChildPoint Points(string name, Transform parent, int count, Vector3 first, float stepX, float stepY = 0f, float stepZ = 0f)
        {
            SpawnToFreeChildPoint points = SceneKit.Make<SpawnToFreeChildPoint>(name, parent);
            for (int i = 0; i < count; i++)
            {
                Point("Point" + i, points.transform, first + new Vector3(stepX * i, stepY * i, stepZ * i));
            }
            return points;
        }

        private static Transform Point(string name, Transform parent, Vector3 localPosition)
        {
            Transform point = SceneKit.Make(name, parent).transform;
            point.localPosition = localPosition;
            return point;
        }

        /// <summary>The corners of a width by height box around the centre.</summary>
        private static Vector2[] Box(float width, float height, Vector2 centre)
        {
            float x = width / 2f, y = height / 2f;
            return new[] { centre + new Vector2(-x, -y), centre + new Vector2(x, -y), centre + new Vector2(x, y), centre + new Vector2(-x, y) };
        }

        #endregion
    }
}
