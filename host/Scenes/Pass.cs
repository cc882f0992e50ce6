using Frantics.Pass;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Pass_server: the intermezzo on top of the walk. The bomb falls from above onto the first
    /// walker and is thrown from hand to hand; the coins it drops fly to the holder's counter; the
    /// losers fall back down where the fox stands.
    /// </summary>
    public static class Pass
    {
        public static void BuildServer()
        {
            PassServerSceneContext context = ServerLevel.Root<PassServerSceneContext>("Pass_server");
            ServerLevel.Part<PassNetworking>(context);
            PassBomb bomb = SceneKit.Make<PassBomb>("PassBomb", context.transform)
                .Set("StartPosition", SceneKit.Point("BombStart", context.transform, new Vector3(0f, 15f, 0f)))
                .Set("EndPosition", SceneKit.Point("BombEnd", context.transform, new Vector3(0f, 1f, 0f)))
                .Fill();
            context.Set("m_PassBomb", bomb)
                .Set("m_CoinSpawner", ServerLevel.Part<PassCoinSpawner>(context).Set("m_Bomb", bomb))
                .Set("m_FallPosition", SceneKit.Point("FallPosition", context.transform, new Vector3(0f, 0f, 4f)));
            ServerLevel.Part<PassGameState>(context).Set("m_DisableResultScreen", true);
            ServerLevel.Players<PassPlayerManager, PassPlayer, PassAI>(context, false);
            PassCoinUI coinUI = SceneKit.Template<PassCoinUI>("CoinUI");
            coinUI.gameObject.AddComponent<UIFollower>();
            ServerLevel.Ui<PassServerUI>(context, ui => ui.Set("m_CoinUIPrefab", coinUI.Fill().gameObject));
            PassCameraController camera = SceneKit.Make<PassCameraController>("PassCameraController", context.transform);
            camera.Set("m_WalkCameraModule", Jog.Module<FixedCameraModule>("WalkCamera", camera.transform))
                .Set("m_FoxCameraModule", Jog.Module<FixedCameraModule>("FoxCamera", camera.transform))
                .Fill();
            Walk.BuildFox(context.transform);
            ServerLevel.Part<PassTutorial>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>Pass_client: the phone's action button, shown to the bomb's holder to throw it on.</summary>
        public static void BuildClient()
        {
            PassClientSceneContext context = ClientLevel.Root<PassClientSceneContext>("Pass_client");
            ClientLevel.Part<PassNetworking>(context);
            ClientLevel.Part<PassClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<PassClientUI>());
            context.gameObject.SetActive(true);
        }
    }
}
