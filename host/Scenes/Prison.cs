/*
 * Builds the TV-side and phone-side scenes of the prison intermezzo from code. BuildServer hangs
 * the anvil, the crown points and the fox under one Visuals object, so anything that moves Visuals
 * carries all of them with it. The game state then receives Visuals, a target point and the anvil.
 * Player hold points, crown counters and camera modules are created from field names, and the root
 * is switched on last.
 */
using Frantics.Prison;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Prison_server: the intermezzo on top of the walk. Its scenery (the anvil on its rope, the
    /// fox) slides in until it reaches the walkers; two of them hold the anvil's rope, left and
    /// right of it, while the others wait.
    /// </summary>
    public static class Prison
    {
        public static void BuildServer()
        {
            PrisonSceneContext context = ServerLevel.Root<PrisonSceneContext>("Prison_server");
            ServerLevel.Part<PrisonNetworking>(context);
            // Visuals gets a TranslateOnAxis with speed 3 and starts 20 units along x. The game
            // state also receives it as m_Visuals.
            Transform visuals = SceneKit.Make<TranslateOnAxis>("Visuals", context.transform).Set("m_Speed", 3f).transform;
            visuals.position = new Vector3(20f, 0f, 0f);
            PrisonAnvil anvil = SceneKit.Make<PrisonAnvil>("Anvil", visuals);
            // This is a local offset, so the anvil stays 4 units above Visuals wherever Visuals
            // moves.
            anvil.transform.localPosition = new Vector3(0f, 4f, 0f);
            // Kinematic, so gravity and collisions do not move the anvil.
            anvil.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            anvil.gameObject.AddComponent<OscillateOnAxis>();
            anvil.Set("m_AnvilAnimator", anvil.gameObject.AddComponent<Animator>()).Fill();
            // The two crown points sit 1 unit up, one unit to either side of the Visuals centre.
            SceneKit.Make<PrisonSceneCrowns>("SceneCrowns", visuals)
                .Set("m_CrownPos1", SceneKit.Point("CrownPos1", visuals, new Vector3(-1f, 1f, 0f)))
                .Set("m_CrownPos2", SceneKit.Point("CrownPos2", visuals, new Vector3(1f, 1f, 0f))).Fill();
            // Part returns the component it adds, so its fields can be set directly on the result.
            ServerLevel.Part<PrisonGameState>(context)
                .Set("m_Visuals", visuals)
                .Set("m_VisualsTargetPoint", SceneKit.Point("VisualsTarget", context.transform, Vector3.zero))
                .Set("m_Anvil", anvil)
                .Set("m_DisableResultScreen", true);
            // The left and right hold points are children of the manager, 1.5 units to either side
            // of it and 3 units apart.
            ServerLevel.Players<PrisonPlayerManager, PrisonPlayer, PrisonAI>(context, false, manager => manager
                .Set("m_LeftPlayerPosition", SceneKit.Point("LeftPlayerPosition", manager.transform, new Vector3(-1.5f, 0f, 0f)))
                .Set("m_RightPlayerPosition", SceneKit.Point("RightPlayerPosition", manager.transform, new Vector3(1.5f, 0f, 0f))));
            ServerLevel.Tutorials(ServerLevel.Ui<PrisonServerUI>(context, ui =>
            {
                // Substring(2) strips "m_" to name each follower, for example
                // "LeftPlayerCrownCounter". The UI field receives the follower's GameObject, not
                // the component.
                foreach (string counter in new[] { "m_LeftPlayerCrownCounter", "m_RightPlayerCrownCounter" })
                {
                    ui.Set(counter, SceneKit.Ui<UIFollower>(counter.Substring(2), ui.transform).gameObject);
                }
            }), "m_SpecificTutorialAnimations", Widgets.TutorialAnimationItem(), "PrisonTutorial", "HoldTutorial");
            PrisonCameraController camera = SceneKit.Make<PrisonCameraController>("PrisonCameraController", context.transform);
            // Six fixed modules are named the same way, and the controller is filled only after
            // all six have been set.
            foreach (string module in new[] { "m_MainCameraModule", "m_AnvilZoomCameraModule", "m_FoxZoomCameraModule", "m_FoxFinalZoomCameraModule", "m_FoxStartCameraModule", "m_EndResultCameraModule" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            camera.Fill();
            // The fox is built under Visuals, so it moves together with the anvil and the crowns.
            Walk.BuildFox(visuals).gameObject.AddComponent<PrisonFox>();
            // Activation comes last, after every field has been set.
            context.gameObject.SetActive(true);
        }

        /// <summary>Prison_client: the phone's action button (held to hold the rope) and the result panels.</summary>
        public static void BuildClient()
        {
            // The client builder follows the same steps as the Ice client, using the Prison types.
            PrisonClientSceneContext context = ClientLevel.Root<PrisonClientSceneContext>("Prison_client");
            ClientLevel.Part<PrisonNetworking>(context);
            ClientLevel.Part<PrisonClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<PrisonClientUI>());
            context.gameObject.SetActive(true);
        }
    }
}
