using System.Collections.Generic;
using Frantics.Avatars;
using Frantics.Core;
using Frantics.Hot;
using Frantics.Rocket;
using Frantics.TheFox;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Rocket_server: the hangar, where the drone hands out rocket parts over the players' spots,
    /// and the shaft above it, up which the rockets race (in the XY plane) past each round's
    /// obstacles to the vacuum, whose finish line the rockets fly into; the lava rises from below.
    /// The practice shaft lies apart below the hangar.
    /// </summary>
    public static class Rocket
    {
        private static readonly Vector3 s_PracticeStart = new Vector3(0f, -47f, 0f);

        public static void BuildServer()
        {
            RocketServerSceneContext context = ServerLevel.Root<RocketServerSceneContext>("Rocket_server");
            ServerLevel.Part<RocketNetworking>(context);
            FoxDramaController foxDrama = Walk.BuildFox<Fox>(context.transform).GetComponentInChildren<FoxDramaController>(true);
            Parts(context.transform);
            Transform vacuum = SceneKit.Make("Vacuum", context.transform).transform;
            RocketFinish finish = Finish(vacuum);
            context.Set("m_VacuumForce", Fan(vacuum))
                .Set("m_DoorsLightbulbs", Bulbs(context.transform))
                .Set("m_DoorsAnimator", SceneKit.Make<Animator>("Doors", context.transform))
                .Set("VacuumSpawn", vacuum.gameObject);
            SceneKit.Make<RocketGameState>("RocketGameState", context.transform).Set("m_Finish", finish).Fill();
            Assembly(context.transform, foxDrama);
            ServerLevel.Players<RocketPlayerManager, RocketPlayer>(context, false, manager => manager.Set("m_PlayerPrefab", PlayerPrefab()));
            Frantics.UIServer.UIServerGeneric ui = ServerLevel.Ui<RocketServerUI>(context);
            ServerLevel.ControlTutorials(ui, "BoosterTutorial", "RotationTutorial");
            ServerLevel.Tutorials(ui, "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "Assembly");
            Camera(context.transform);
            Layouts(context.transform);
            Lava(context.transform);
            Tutorial(context.transform);
            context.gameObject.SetActive(true);
        }

        /// <summary>Rocket_client: the phone's gift choice, the booster button and the tilt, and the finishing place.</summary>
        public static void BuildClient()
        {
            RocketClientSceneContext context = ClientLevel.Root<RocketClientSceneContext>("Rocket_client");
            ClientLevel.Part<RocketNetworking>(context);
            ClientLevel.Part<RocketClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<RocketClientUI>());
            context.gameObject.SetActive(true);
        }

        #region Rocket parts

        /// <summary>
        /// The part manager with a prefab per part type (frames of different weight and drag,
        /// boosters of different push, specials, the pointy hat) and the model the drone carries
        /// for each.
        /// </summary>
        private static void Parts(Transform root)
        {
            var frames = new List<RocketFrame>
            {
                Frame(RocketFrame.FrameType.STANDARD, 1f, 0.3f),
                Frame(RocketFrame.FrameType.COUCH, 2f, 0.45f),
                Frame(RocketFrame.FrameType.BEACH_CHAIR, 0.8f, 0.2f),
                Frame(RocketFrame.FrameType.LADDER, 1.2f, 0.35f),
                Frame(RocketFrame.FrameType.BUBBLE, 0.6f, 0.25f),
            };
            var boosters = new List<RocketBooster>
            {
                Booster<RocketBooster>(RocketBooster.BoosterType.NORMAL, 12f, 90f),
                Booster<RocketBooster>(RocketBooster.BoosterType.SUPER, 18f, 70f),
                Booster<RocketBooster>(RocketBooster.BoosterType.OLD, 8f, 120f),
                Booster<RocketEcoBooster>(RocketBooster.BoosterType.ECO, 10f, 90f),
                Booster<RocketHardToStopBooster>(RocketBooster.BoosterType.HARD_TO_STOP, 14f, 60f).Set("m_StoppingDelay", 0.75f),
            };
            var specials = new List<RocketSpecial>();
            foreach (RocketSpecial.SpecialType type in System.Enum.GetValues(typeof(RocketSpecial.SpecialType)))
            {
                specials.Add(Part<RocketSpecial>("Special_" + type).Set("m_Type", type));
            }
            var boostItems = new List<RocketBoostItem> { Part<RocketPointyHatBoostItem>("BoostItem_POINTY_HAT").Set("m_Type", RocketBoostItem.BoostItemType.POINTY_HAT) };

            var models = new List<RocketAssemblePart>();
            frames.ForEach(p => models.Add(Model(RocketPartType.FRAME, (byte)p.Type)));
            boosters.ForEach(p => models.Add(Model(RocketPartType.BOOSTER, (byte)p.Type)));
            specials.ForEach(p => models.Add(Model(RocketPartType.SPECIAL, (byte)p.Type)));
            boostItems.ForEach(p => models.Add(Model(RocketPartType.BOOST_ITEM, (byte)p.Type)));

            SceneKit.Make<RocketPartManager>("RocketPartManager", root)
                .Set("m_FramePrefabs", frames.ConvertAll(f => f.Fill()))
                .Set("m_BoosterPrefabs", boosters.ConvertAll(b => b.Fill()))
                .Set("m_SpecialPrefabs", specials.ConvertAll(s => s.Fill()))
                .Set("m_BoostItemPrefabs", boostItems.ConvertAll(b => b.Fill()))
                .Set("m_AssemblePrefabs", models)
                .Fill();
        }

        /// <summary>
        /// A frame: its body (waiting kinematic on the platform, flying in the XY plane), its box,
        /// and the pilot's seat and the attach points for the parts.
        /// </summary>
        private static RocketFrame Frame(RocketFrame.FrameType type, float mass, float drag)
        {
            RocketFrame frame = SceneKit.Template<RocketFrame>("Frame_" + type);
            Rigidbody body = frame.gameObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.mass = mass;
            body.drag = drag;
            body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
            frame.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.6f, 1.2f, 1f);
            return frame.Set("m_Type", type)
                .Set("m_PilotSeat", SceneKit.Point("PilotSeat", frame.transform, new Vector3(0f, 0.3f, 0f)))
                .Set("m_BoosterPoint", SceneKit.Point("BoosterPoint", frame.transform, new Vector3(0f, -0.5f, -0.6f)))
                .Set("m_SpecialPoint", SceneKit.Point("SpecialPoint", frame.transform, new Vector3(0f, 0.6f, 0.6f)))
                .Set("m_BoostItemPoint", SceneKit.Point("BoostItemPoint", frame.transform, new Vector3(0f, 1.4f, 0f)));
        }

        /// <summary>A booster: its push, its rotation speed, and a startup curve that reaches full push in half a second.</summary>
        private static T Booster<T>(RocketBooster.BoosterType type, float pushForce, float rotationSpeed) where T : RocketBooster
        {
            var stats = new RocketBooster.BoosterStats
            {
                PushForce = pushForce,
                RotationSpeed = rotationSpeed,
                StartupForceCurve = AnimationCurve.Linear(0f, 0.5f, 0.5f, 1f),
                Particles = ParticleList.ParticleSystems.NONE,
                MotorSound = AudioList.Sounds.ROCKET_JET,
            };
            T booster = Part<T>("Booster_" + type).Set("m_Type", type).Set("m_Stats", stats);
            booster.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.8f, 0.4f);
            return booster;
        }

        /// <summary>A part prefab (it rides on its frame's body) with its visuals.</summary>
        private static T Part<T>(string name) where T : Component
        {
            T part = SceneKit.Template<T>(name);
            SceneKit.Make<MeshRenderer>("Visuals", part.transform);
            return part;
        }

        /// <summary>The model of a part that hangs from the drone, grabbed at its top.</summary>
        private static RocketAssemblePart Model(RocketPartType type, byte subType)
        {
            RocketAssemblePart model = SceneKit.Template<RocketAssemblePart>("Model_" + type + "_" + subType);
            model.PartType = type;
            model.SubType = subType;
            model.GrabPosition = SceneKit.Point("Grab", model.transform, new Vector3(0f, 0.5f, 0f));
            return model.Fill();
        }

        #endregion

        #region Hangar

        /// <summary>
        /// The rocket player: it holds no body of its own (its frame flies), its highlight ring
        /// coloured for the player, its floor indicator, and the canvas over it.
        /// </summary>
        private static GameObject PlayerPrefab()
        {
            RocketPlayer player = SceneKit.Template<RocketPlayer>();
            Object.DestroyImmediate(player.GetComponent<CapsuleCollider>());
            Object.DestroyImmediate(player.GetComponent<Rigidbody>());
            RectTransform circleUi = SceneKit.Make("SelectedCircleUI", player.transform).AddComponent<RectTransform>();
            SceneKit.Ui<Frantics.UI.PlayerColoredGraphic>("Ring", circleUi).Fill();
            return player.Set("m_SelectedCircleUI", circleUi)
                .Set("m_FloorIndicatorPrefab", SceneKit.Prefab<Frantics.GenericFloorIndicator>().gameObject)
                .Fill().gameObject;
        }

        /// <summary>
        /// The platform's spots (3 or 4 side by side), where the giver stands, and the drone with
        /// its part hanging from it, raised over the platform (it hovers: no gravity on it).
        /// </summary>
        private static void Assembly(Transform root, FoxDramaController foxDrama)
        {
            RocketAssembleManager manager = SceneKit.Make<RocketAssembleManager>("RocketAssembleManager", root);
            Transform container = SceneKit.Make("DroneContainer", manager.transform).transform;
            Rigidbody drone = SceneKit.Make<Rigidbody>("Drone", container);
            drone.useGravity = false;
            drone.transform.position = new Vector3(0f, 8f, 0f);
            manager.Set("m_3PlayerSpawn", SceneKit.Points("Spots3", manager.transform, 3, new Vector3(-3f, 0f, 0f), new Vector3(3f, 0f, 0f)))
                .Set("m_4PlayerSpawn", SceneKit.Points("Spots4", manager.transform, 4, new Vector3(-4.5f, 0f, 0f), new Vector3(3f, 0f, 0f)))
                .Set("m_GiftingPlayerPos", SceneKit.Point("GiftingPosition", manager.transform, new Vector3(0f, 0f, -3f)))
                .Set("m_PartSign", drone.gameObject)
                .Set("m_PartSignBody", drone)
                .Set("m_PartSignPartAttachPoint", SceneKit.Point("AttachPoint", drone.transform, new Vector3(0f, -0.5f, 0f)))
                .Set("m_SignInitialPos", SceneKit.Point("DroneRest", manager.transform, new Vector3(0f, 8f, 0f)))
                .Set("m_FoxDrama", foxDrama)
                .Fill();
        }

        private static HotLightBulbController Bulbs(Transform root)
        {
            Transform doors = SceneKit.Make("DoorsLightbulbs", root).transform;
            var bulbs = new List<Renderer>();
            for (int i = 0; i < 6; i++)
            {
                bulbs.Add(SceneKit.Make<MeshRenderer>("Bulb" + i, doors));
            }
            return SceneKit.Make<HotLightBulbController>("Lightbulbs", doors).Set("m_Bulbs", bulbs).Fill();
        }

        #endregion

        #region Shaft

        /// <summary>The finish line across the shaft at the vacuum's mouth, with its light bulbs.</summary>
        private static RocketFinish Finish(Transform vacuum)
        {
            RocketFinish finish = SceneKit.Make<RocketFinish>("Finish", vacuum);
            SceneKit.Box(finish.gameObject, vacuum.position, new Vector3(16f, 2f, 6f), true);
            return finish.Set("m_LightBulbControl", Bulbs(finish.transform)).Fill();
        }

        /// <summary>The vacuum's pull: a fan box below its mouth that draws the rockets in.</summary>
        private static RocketForceTrigger Fan(Transform vacuum)
        {
            RocketForceTrigger fan = SceneKit.Make<RocketForceTrigger>("VacuumForce", vacuum);
            fan.transform.localPosition = new Vector3(0f, -5f, 0f);
            BoxCollider box = fan.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            return fan.Set("m_BoxCollider", box).Set("m_Width", 16f).Set("m_Height", 10f).Set("m_Depth", 6f).Set("m_Force", 10f).Fill();
        }

        /// <summary>The lava: a kinematic floor below the hangar, which carries up what it meets.</summary>
        private static void Lava(Transform root)
        {
            Rigidbody lava = SceneKit.Make<Rigidbody>("Lava", root);
            lava.isKinematic = true;
            SceneKit.Box(lava.gameObject, new Vector3(0f, -6f, 0f), new Vector3(20f, 1f, 6f), false);
            SceneKit.Make<RocketLavaManager>("RocketLavaManager", root).Set("m_LavaBody", lava).Fill();
        }

        /// <summary>One layout of obstacles per round (a block that stuns and throws back the rocket that hits it).</summary>
        private static void Layouts(Transform root)
        {
            RoundLayouts layouts = SceneKit.Make<RoundLayouts>("RoundLayouts", root);
            var rounds = new List<GameObject>();
            Vector3[][] obstacles = { new[] { new Vector3(-1.5f, 10f, 0f) }, new[] { new Vector3(1.5f, 14f, 0f), new Vector3(-4.5f, 8f, 0f) } };
            for (int round = 0; round < obstacles.Length; round++)
            {
                GameObject layout = SceneKit.Make("Round" + round, layouts.transform);
                for (int i = 0; i < obstacles[round].Length; i++)
                {
                    RocketStunObject block = SceneKit.Make<RocketStunObject>("StunBlock" + i, layout.transform).Set("m_PlayerPushForce", 6f);
                    SceneKit.Box(block.gameObject, obstacles[round][i], new Vector3(1.5f, 1f, 2f), false);
                }
                rounds.Add(layout);
            }
            layouts.Set("m_RoundLayouts", rounds.ToArray()).Fill();
        }

        #endregion

        #region Camera and tutorial

        /// <summary>The camera with its shots: the fox, the platform, the part on the drone and over a player, the start line (animated), the race (tracking the pilots) and the practice.</summary>
        private static void Camera(Transform root)
        {
            RocketCameraController camera = SceneKit.Make<RocketCameraController>("RocketCameraController", root);
            foreach (string module in new[] { "m_FoxModule", "m_AssembleModule", "m_ItemAssembleModule", "m_PartOverPlayerModule", "m_TutorialCamera" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            FixedCameraModule startLine = Jog.Module<FixedCameraModule>("StartLineModule", camera.transform);
            startLine.gameObject.AddComponent<Animator>();
            camera.Set("m_StartLineModule", startLine)
                .Set("m_RaceModule", Jog.Module<RelativeTrackingCameraModule>("RaceModule", camera.transform))
                .Fill();
        }

        /// <summary>The practice shaft below the hangar: its spawn points and, above them, the trigger that ends the practice flight.</summary>
        private static void Tutorial(Transform root)
        {
            RocketTutorial tutorial = SceneKit.Make<RocketTutorial>("RocketTutorial", root);
            RocketTutorialTrigger trigger = SceneKit.Make<RocketTutorialTrigger>("PracticeTrigger", tutorial.transform);
            SceneKit.Box(trigger.gameObject, s_PracticeStart + new Vector3(0f, 9f, 0f), new Vector3(16f, 1f, 6f), true);
            trigger.gameObject.SetActive(false);
            tutorial.Set("m_Spawn", SceneKit.Points("Spawn", tutorial.transform, 4, s_PracticeStart + new Vector3(-4.5f, 0f, 0f), new Vector3(3f, 0f, 0f)))
                .Set("m_Trigger", trigger)
                .Fill();
        }

        #endregion
    }
}
