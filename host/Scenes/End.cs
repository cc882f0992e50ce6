using System.Linq;
using Frantics.Core;
using Frantics.End;
using Frantics.TheFox;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>End_server: the session's end, where the fox tells the outro and the players with the most crowns celebrate.</summary>
    public static class End
    {
        public static void BuildServer()
        {
            EndSceneContext context = ServerLevel.Root<EndSceneContext>("End_server");
            ServerLevel.Part<EndNetworking>(context);
            Walk.BuildFox(context.transform);
            GameObject fox = context.GetComponentInChildren<Fox>(true).gameObject;
            SceneKit.Make<EndGameState>("EndGameState", context.transform).Set("m_Fox", fox).Fill();
            ServerLevel.Players<EndPlayerManager, EndPlayer>(context, false);
            ServerLevel.Ui<EndServerUI>(context);
            SceneKit.Make<EndCameraController>("EndCameraController", context.transform).Set("m_Fox", fox).Fill();
            PadPresser.AddTo(context.transform, "play again", () => AsksToPlayAgain(context));
            context.gameObject.SetActive(true);
        }

        /// <summary>The TV asks to play again: End is the level on screen and its hint shows the restart prompt.</summary>
        private static bool AsksToPlayAgain(EndSceneContext scene)
        {
            string prompt = "END_PressToRestart".NapLocalized();
            return SceneLoader.Instance.ActiveServerContext == scene
                && scene.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(text => text.text == prompt);
        }

        /// <summary>End_client: the phone at the end, showing whether its player won (the generic win and lose screens).</summary>
        public static void BuildClient()
        {
            EndClientSceneContext context = ClientLevel.Root<EndClientSceneContext>("End_client");
            ClientLevel.Part<EndNetworking>(context);
            ClientLevel.Part<EndClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<EndClientUI>());
            context.gameObject.SetActive(true);
        }
    }
}
