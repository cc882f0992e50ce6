using Frantics.Secret;
using LansaRex.CameraSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    /// <summary>
    /// Secret_server: the intermezzo on top of the walk where the fox phones a player: the called
    /// player steps ahead of the others to take the call under a phone icon, and the level ends a
    /// while after the mission is read.
    /// </summary>
    public static class Secret
    {
        public static void BuildServer()
        {
            SecretSceneContext context = ServerLevel.Root<SecretSceneContext>("Secret_server");
            ServerLevel.Part<SecretNetworking>(context);
            ServerLevel.Part<SecretGameState>(context)
                .Set("m_CallPosition", SceneKit.Point("CallPosition", context.transform, new Vector3(4f, 0f, 0f)))
                .Set("m_DisableResultScreen", true);
            ServerLevel.Part<SecretResultManager>(context);
            ServerLevel.Players<SecretPlayerManager, SecretPlayer, SecretAI>(context, false);
            ServerLevel.Ui<SecretServerUI>(context, ui => ui.Set("m_PhoneIcon", SceneKit.Ui<UIFollower>("PhoneIcon", ui.transform).gameObject));
            SecretCameraController camera = SceneKit.Make<SecretCameraController>("SecretCameraController", context.transform);
            foreach (string module in new[] { "m_ZoomOnFoxBeforeCallModule", "m_ZoomOnCallerModule", "m_ZoomOnFoxAfterCallModule" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            camera.Set("m_StartAdditiveModule", Jog.Module<IdleMovementCameraModule>("IdleMovement", camera.transform)).Fill();
            Walk.BuildFox(context.transform);
            context.gameObject.SetActive(true);
        }

        /// <summary>
        /// Secret_client: the phone's call screens: the incoming call with its accept button, the
        /// call in progress, and the message bar whose buttons open and read the mission.
        /// </summary>
        public static void BuildClient()
        {
            SecretClientSceneContext context = ClientLevel.Root<SecretClientSceneContext>("Secret_client");
            ClientLevel.Part<SecretNetworking>(context);
            ClientLevel.Part<SecretClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<SecretClientUI>(ui =>
            {
                RectTransform incoming = SceneKit.Ui<RectTransform>("IncomingCallPanel", ui.transform);
                ClientLevel.Button("AcceptCallButton", incoming, ui.ClickedAcceptCall);
                RectTransform bar = SceneKit.Ui<RectTransform>("MessageBar", ui.transform);
                ui.Set("m_IncomingCallPanel", incoming)
                    .Set("m_MessageBar", bar)
                    .Set("m_MessageBarAnimator", bar.gameObject.AddComponent<Animator>())
                    .Set("m_ReadMessageButton", ClientLevel.Button("ReadMessageButton", bar, ui.ClickedAcceptMessage))
                    .Set("m_AcceptFirstMessageButton", ClientLevel.Button("AcceptFirstMessageButton", ui.transform, ui.ClickedReadFirstMessage))
                    .Set("m_AcceptSecondMessageButton", ClientLevel.Button("AcceptSecondMessageButton", ui.transform, ui.ClickedReadSecondMessage));
            }));
            context.gameObject.SetActive(true);
        }
    }
}
