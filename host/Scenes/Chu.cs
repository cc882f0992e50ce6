using System.Collections.Generic;
using Frantics.Chu;
using Frantics.TheFox;
using Frantics.UI;
using Frantics.UIServer;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Chu_server: the cliff the players jump off, with the movement frame they fall in (it hangs
    /// from the cliff's top segment, which the level manager lifts to each round's start height),
    /// the rock face below it built from polygon segments, one layout of drifting sticky bombs per
    /// round, the fox on top of the cliff and the fox waiting on the ground.
    /// </summary>
    public static class Chu
    {
        private const int Layouts = 4;

        public static void BuildServer()
        {
            ChuServerSceneContext context = ServerLevel.Root<ChuServerSceneContext>("Chu_server");
            Transform camera = context.transform.Find("Main Camera");
            camera.position = new Vector3(0f, 0f, -25f);

            ServerLevel.Part<ChuNetworking>(context);
            Transform level = SceneKit.Make("Level", context.transform).transform;
            GameObject startSegment = SceneKit.Make("StartSegment", level);
            SceneKit.Make<ChuWaterfallSound>("Waterfall", startSegment.transform);
            SceneKit.Make<ChuSegmentWidthScaler>("WidthScaler", startSegment.transform).Fill();
            ChuPlayerMovementFrame frame = SceneKit.Make<ChuPlayerMovementFrame>("PlayerMovementFrame", startSegment.transform);
            System.Type framePosition = typeof(ChuFrameSetup).GetNestedType("ChuFramePosition", System.Reflection.BindingFlags.NonPublic);
            foreach (string side in new[] { "TOP", "BOTTOM", "LEFT", "RIGHT" })
            {
                BoxCollider wall = SceneKit.Make<BoxCollider>("Wall" + side, frame.transform);
                wall.gameObject.AddComponent<ChuFrameSetup>().Set("m_Collider", wall).Set("m_FramePosition", System.Enum.Parse(framePosition, side));
            }

            GameObject bomb = StickyBomb();
            var layouts = new List<GameObject>();
            var wideLayouts = new List<GameObject>();
            for (int i = 0; i < Layouts; i++)
            {
                layouts.Add(Layout("Layout" + i, level, bomb, 5f));
                wideLayouts.Add(Layout("LayoutWide" + i, level, bomb, 9f));
            }
            ChuLevelManager levelManager = SceneKit.Make<ChuLevelManager>("LevelManager", level)
                .Set("m_StartSegment", startSegment)
                .Set("m_RoundLayouts", layouts)
                .Set("m_RoundLayoutsWide", wideLayouts)
                .Set("m_StartLoopingSegment", Segment("StartLoopingSegment", 9f))
                .Set("m_StartToMidTransitionSegment", Segment("StartToMidTransitionSegment", 8f))
                .Set("m_MidLoopingSegment", Segment("MidLoopingSegment", 7f))
                .Set("m_MidToEndTransitionSegment", Segment("MidToEndTransitionSegment", 6f));
            context.Set("m_PlayerMovementFrame", frame).Set("m_LevelManager", levelManager)
                .Set("m_PlayerMovementDirReference", SceneKit.Make("PlayerMovementDirReference", frame.transform).transform);

            Fox fox = Walk.BuildFox(context.transform);
            Fox groundFox = Walk.BuildFox(level);
            FoxDramaController foxAtGround = groundFox.FoxDramaController;
            foreach (string clip in new[] { "LandingSafe", "LandingCrash" })
            {
                SceneKit.AddEntry(foxAtGround, "m_FoxClips").Set("ClipName", clip).Set("SoundId", AudioList.Sounds.NONE);
            }
            SceneKit.Make<ChuGameState>("ChuGameState", context.transform)
                .Set("m_FoxAnimator", fox.GetComponentInChildren<Animator>(true))
                .Set("m_ThrownCoin", ThrownThing("ThrownCoin", fox.transform))
                .Set("m_ThrownDynamite", ThrownThing("ThrownDynamite", fox.transform))
                .Set("m_FoxAtTop", fox.FoxDramaController)
                .Set("m_FoxAtGround", foxAtGround)
                .Fill();

            ServerLevel.Players<ChuPlayerManager, ChuPlayer, ChuAI>(context, false, null,
                player => ServerLevel.PlayerBody(player),
                ai => ai.Set("m_TimeToNextPositionRange", new Vector2(1f, 3f)).Empty("m_Target"));

            UIServerGeneric ui = ServerLevel.Ui<ChuServerUI>(context, chuUi => chuUi.Set("m_GroundWarningContainer", GroundWarning(chuUi.transform)));
            ServerLevel.Tutorials(ui, "m_ControlTutorial", Widgets.TutorialAnimationItem(true), "MoveTutorial");
            ServerLevel.ControlTutorials(ui, "DeployTutorial");
            ServerLevel.Tutorials(ui, "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "DynamiteTutorial");
            ServerLevel.Part<ChuServerSpecificAssets>(context);
            ChuCameraController cameraController = SceneKit.Make<ChuCameraController>("ChuCameraController", context.transform);
            foreach (string module in new[] { "m_MainCameraModule", "m_MainCameraModuleWide", "m_RoundEndTrackingModule" })
            {
                cameraController.Set(module, Jog.Module<RelativeTrackingCameraModule>(module.Substring(2), cameraController.transform));
            }
            foreach (string module in new[] { "m_StartupCamera", "m_RoundEndModule" })
            {
                cameraController.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), cameraController.transform));
            }
            cameraController.Fill();
            BoxCollider mattress = SceneKit.Make<BoxCollider>("Mattress", level);
            mattress.gameObject.AddComponent<ChuMattress>();
            SceneKit.Make<ChuTutorial>("ChuTutorial", context.transform).Set("m_Mattress", mattress.gameObject).Fill();
            context.gameObject.SetActive(true);
        }

        /// <summary>Chu_client: the phone's chute button (hold to pull) and its panels for tumbling, an open chute and death.</summary>
        public static void BuildClient()
        {
            ChuClientSceneContext context = ClientLevel.Root<ChuClientSceneContext>("Chu_client");
            ClientLevel.Part<ChuNetworking>(context);
            ClientLevel.Part<ChuClientManager>(context);
            PressButton button = SceneKit.Template<PressButton>("ChuteButton");
            button.gameObject.AddComponent<ButtonFillController>().Fill();
            ClientLevel.Ui(context, ClientLevel.Specific<ChuClientUI>(ui => ui.Set("m_ButtonPrefab", button.Fill())));
            context.gameObject.SetActive(true);
        }

        /// <summary>The warning that the ground is near: hidden until the fall gets low, then flashing.</summary>
        private static GameObject GroundWarning(Transform ui)
        {
            GameObject warning = SceneKit.Make<ChuGroundWarning>("GroundWarning", ui).Fill().gameObject;
            warning.SetActive(false);
            return warning;
        }

        /// <summary>What the fox throws off the cliff: it sits in the fox's hand until thrown.</summary>
        private static ChuThrownCoin ThrownThing(string name, Transform fox)
        {
            Transform hand = SceneKit.Make(name + "Hand", fox).transform;
            return SceneKit.Make<ChuThrownCoin>(name, fox).Set("m_SoftParent", hand).Fill();
        }

        /// <summary>A piece of the rock face: a polygon (a rectangle as wide as the given half width) that the level manager meshes.</summary>
        private static GameObject Segment(string name, float halfWidth)
        {
            GameObject segment = UnityEngine.StandIn.Engine.CreatePrefab(name);
            NiPolygon polygon = SceneKit.Make<NiPolygon>("RockFace", segment.transform);
            polygon.gameObject.AddComponent<MeshFilter>();
            polygon.gameObject.AddComponent<MeshRenderer>();
            foreach (Vector2 corner in new[] { new Vector2(-halfWidth, 0f), new Vector2(halfWidth, 0f), new Vector2(halfWidth, 10f), new Vector2(-halfWidth, 10f) })
            {
                polygon.metaPoints.Add(new NiPolygon.MetaPoint { point = new NiPolygon.Point { position = corner } });
            }
            return segment;
        }

        /// <summary>
        /// A round's layout of items: it drifts up past the falling players once the round starts,
        /// and spawns a sticky bomb at each of its marks on either side.
        /// </summary>
        private static GameObject Layout(string name, Transform level, GameObject bomb, float x)
        {
            GameObject layout = SceneKit.Make(name, level);
            layout.AddComponent<TranslateOnAxis>().Set("m_Axis", Vector3.up);
            GameObject marks = UnityEngine.StandIn.Engine.CreatePrefab(name + "Marks");
            for (int i = 0; i < 2; i++)
            {
                SceneKit.Make<ChuSmartObjPosition>("Mark" + i, marks.transform).transform.localPosition = new Vector3(i == 0 ? -x * 0.5f : x * 0.5f, 10f + 15f * i, 0f);
            }
            SceneKit.Make<ChuObjectSpawner>("BombSpawner", layout.transform)
                .Set("m_Layouts", new[] { marks })
                .Set("m_ObjectPrefabs", new List<GameObject> { bomb });
            return layout;
        }

        /// <summary>The sticky bomb: a trigger that sticks to the first player who touches it.</summary>
        private static GameObject StickyBomb()
        {
            ChuStickyBomb bomb = SceneKit.Template<ChuStickyBomb>("StickyBomb");
            bomb.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            return bomb.Fill().gameObject;
        }
    }
}
