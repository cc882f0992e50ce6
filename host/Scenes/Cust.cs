using Frantics;
using Frantics.Cust;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>Cust_server: the lobby, where players join in crates and a pack is chosen on the selection screens.</summary>
    public static class Cust
    {
        public static void BuildServer(HostOptions options)
        {
            // The placeholder selfie that the AI players send.
            Engine.RegisterAsset("DummyPics/Avatar_Default_Selfie", new Texture2D(256, 256) { name = "Avatar_Default_Selfie" });

            CustSceneContext context = ServerLevel.Root<CustSceneContext>("Cust_server");
            ServerLevel.Part<CustNetworking>(context);
            ServerLevel.Part<CustGameState>(context);
            ServerLevel.Players<CustPlayerManager, CustPlayer, CustAI>(context, true, manager => manager.Set("m_CratePrefab", Crate()));
            GameObject buttons = Widgets.ButtonsAvailable().gameObject;
            ServerLevel.Ui<CustServerUI>(context, ui => ui
                .Set("m_UIButtonsAvailablePrefab", buttons)
                .Set("m_MinigamePickerPrefab", SelScreens.BuildNavigator(buttons))
                .Set("m_UIHelpPrevab", SceneKit.Prefab<Frantics.UIServer.UIHelp>()));
            ServerLevel.Part<CustCameraController>(context);
            PackChooser.AddTo(context.transform, options);
            context.gameObject.SetActive(true);
        }

        /// <summary>The crate a player arrives in: full size at every height, a short shake that fades out.</summary>
        private static GameObject Crate()
        {
            CustCreationBox crate = SceneKit.Template<CustCreationBox>("Crate")
                .Set("m_HeightToScale", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(10f, 1f)))
                .Set("m_ShakeAmplitude", AnimationCurve.EaseInOut(0f, 0.3f, 0.5f, 0f))
                .Fill();
            return crate.gameObject;
        }

        /// <summary>
        /// Cust_client: the phone's lobby. Its own screens (CustClientUI and the customisation
        /// screens it drives) are left out of the build for now: the generic phone UI stands alone.
        /// </summary>
        public static void BuildClient()
        {
            CustClientSceneContext context = ClientLevel.Root<CustClientSceneContext>("Cust_client");
            ClientLevel.Part<CustNetworking>(context);
            ClientLevel.Part<CustClientManager>(context);
            ClientLevel.Ui(context);
            context.gameObject.SetActive(true);
        }
    }
}
