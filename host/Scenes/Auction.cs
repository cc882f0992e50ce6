using System.Collections.Generic;
using Frantics.Auction;
using Frantics.Boosts;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// Auction_server and AuctionBC_server: the auction room where the fox offers items on pedestals and
    /// the players bid coins from their phones (a row of players with paddles; the winners are catapulted onto
    /// their items' pedestals); AuctionBC is the crown auction that slides in on top of the walk and takes the
    /// walk's avatars. Their phones (Auction_client, AuctionBC_client) show the items and the coins to bid.
    /// </summary>
    public static class Auction
    {
        public static void BuildServer()
        {
            AuctionSceneContext context = ServerLevel.Root<AuctionSceneContext>("Auction_server");
            Room<AuctionGameState, AuctionPlayerManager, AuctionCameraController>(context);
            context.gameObject.SetActive(true);
        }

        /// <summary>AuctionBC_server: the crown auction's visuals slide along until they stand at the target point, the walk's avatars become its players.</summary>
        public static void BuildServerBC()
        {
            AuctionBCSceneContext context = ServerLevel.Root<AuctionBCSceneContext>("AuctionBC_server");
            AuctionBCGameState state = Room<AuctionBCGameState, AuctionBCPlayerManager, AuctionBCCameraController>(context);
            GameObject visuals = state.Get<GameObject>("m_Visuals");
            visuals.transform.position = new Vector3(6f, 0f, 0f);
            visuals.AddComponent<TranslateOnAxis>().Initialise(6f, Vector3.left, false, false, 100f);
            var pillows = new Material[AuctionGameState.MAX_AMOUNT_VISIBLE_ITEMS];
            for (int i = 0; i < pillows.Length; i++)
            {
                pillows[i] = new Material((Shader)null) { name = "Pillow" + i };
            }
            state.Set("m_CameraFocusPoint", SceneKit.Point("CameraFocusPoint", context.transform, new Vector3(0f, 1f, 0f)))
                .Set("m_VisualsTargetPoint", SceneKit.Point("VisualsTargetPoint", context.transform, Vector3.zero))
                .Set("m_PillowMaterials", pillows);
            context.gameObject.SetActive(true);
        }

        public static void BuildClient()
        {
            Client(ClientLevel.Root<AuctionClientSceneContext>("Auction_client"), SceneKit.Template<AuctionButton>("ItemButton"));
        }

        /// <summary>AuctionBC_client: its items are crowns on pillows, each button showing one of the crown images on a pillow of its stand's colour.</summary>
        public static void BuildClientBC()
        {
            AuctionBCButton item = SceneKit.Template<AuctionBCButton>("ItemButton");
            var crowns = new List<UnityEngine.UI.Image>();
            for (int i = 0; i < 3; i++)
            {
                crowns.Add(SceneKit.Ui<UnityEngine.UI.Image>("Crown" + i, item.transform));
            }
            item.Set("m_CrownImages", crowns).Set("m_PillowColors", new List<Color> { Color.red, Color.blue, Color.green, Color.yellow });
            Client(ClientLevel.Root<AuctionBCClientSceneContext>("AuctionBC_client"), item);
        }

        /// <summary>The phone's auction: the items on offer as buttons, its coins, and the bid it places.</summary>
        private static void Client(AuctionClientSceneContext context, AuctionButton item)
        {
            ClientLevel.Part<AuctionNetworking>(context);
            ClientLevel.Part<AuctionClientManager>(context);
            ClientLevel.Ui(context, ClientLevel.Specific<AuctionClientUI>(ui =>
            {
                GameObject panel = ClientLevel.Hidden(SceneKit.Ui<RectTransform>("AuctionPanel", ui.transform).gameObject);
                item.gameObject.AddComponent<UnityEngine.UI.Image>();
                item.gameObject.AddComponent<UnityEngine.UI.Button>();
                item.gameObject.AddComponent<Animator>();
                ui.Set("m_AuctionPanel", panel)
                    .Set("m_ItemButtonPrefab", item.Fill())
                    .Set("m_ItemButtonsParent", SceneKit.Ui<RectTransform>("Items", panel.transform))
                    .Set("m_CoinsText", SceneKit.Ui<TMPro.TextMeshProUGUI>("Coins", panel.transform))
                    .Set("m_BidText", SceneKit.Ui<TMPro.TextMeshProUGUI>("Bid", panel.transform))
                    .Set("m_IncreaseBidButton", ClientLevel.Button("IncreaseBid", panel.transform))
                    .Set("m_DecreaseBidButton", ClientLevel.Button("DecreaseBid", panel.transform));
            }));
            context.gameObject.SetActive(true);
        }

        /// <summary>
        /// What both rooms hold: the networking, the fox, the game state with the visuals (one pedestal set per
        /// number of items, each with its spawn points and signs), the players on a row, the UI and the cameras.
        /// </summary>
        private static TState Room<TState, TManager, TCamera>(AuctionSceneContext context)
            where TState : AuctionGameState where TManager : AuctionPlayerManager where TCamera : AuctionCameraController
        {
            ServerLevel.Part<AuctionNetworking>(context);
            Walk.BuildFox(context.transform);
            GameObject visuals = SceneKit.Make("Visuals", context.transform);
            var pedestals = new AuctionGameState.PedestalConfig[AuctionGameState.MAX_AMOUNT_VISIBLE_ITEMS];
            for (int count = 1; count <= pedestals.Length; count++)
            {
                GameObject set = SceneKit.Make("Pedestals" + count, visuals.transform);
                var signs = new TMPro.TextMeshProUGUI[count];
                for (int i = 0; i < count; i++)
                {
                    Transform pedestal = SceneKit.Point("Pedestal" + i, set.transform, new Vector3((i - (count - 1) * 0.5f) * 3f, 0f, 4f));
                    signs[i] = SceneKit.Make<TMPro.TextMeshProUGUI>("Sign", pedestal);
                }
                pedestals[count - 1] = new AuctionGameState.PedestalConfig
                {
                    MainGameObject = set,
                    BoostSpawnManager = SceneKit.Points("BoostSpawns", set.transform, count, new Vector3(-(count - 1) * 1.5f, 1.5f, 4f), Vector3.right * 3f),
                    AuctionSigns = signs,
                };
            }
            TState state = SceneKit.Make<TState>(typeof(TState).Name, context.transform)
                .Set("m_BoostPrefabList", BoostItemFactory.Instance.Get<BoostPrefabList>("m_BoostItemPrefabs"))
                .Set("m_Visuals", visuals)
                .Set("m_Pillows", SceneKit.Make("Pillows", visuals.transform))
                .Set("m_PedestalConfig", pedestals)
                .Set("m_Background", SceneKit.Make<AuctionBackgroundSelector>("Background", visuals.transform))
                .Fill();
            ServerLevel.Players<TManager, AuctionPlayer, AuctionAI>(context, false, manager => manager
                .Set("m_3PlayerSpawner", SceneKit.Points("Spawns3", manager.transform, 3, new Vector3(-3f, 0f, 0f), Vector3.right * 3f))
                .Set("m_4PlayerSpawner", SceneKit.Points("Spawns4", manager.transform, 4, new Vector3(-4.5f, 0f, 0f), Vector3.right * 3f)),
                player => player.Set("m_Paddle_Prefab", Paddle()));
            ServerLevel.Tutorials(ServerLevel.Ui<AuctionServerUI>(context), "m_TutorialAnimations", Widgets.TutorialAnimationItem(), "UsePhone", "UsePhoneCrowns");
            TCamera camera = SceneKit.Make<TCamera>(typeof(TCamera).Name, context.transform);
            foreach (string module in new[] { "m_PillarCamera", "m_FoxCamera", "m_MainCamera" })
            {
                camera.Set(module, Jog.Module<FixedCameraModule>(module.Substring(2), camera.transform));
            }
            camera.Fill();
            return state;
        }

        /// <summary>The paddle a player raises to bid: tinted in the player's colour, held in the right hand.</summary>
        private static GameObject Paddle()
        {
            AuctionPaddleColor paddle = SceneKit.Prefab<AuctionPaddleColor>("Paddle");
            paddle.gameObject.AddComponent<Frantics.AvatarItemAttacher>().Config.Slot = Frantics.AttacherItemSlot.HAND_RIGHT;
            return paddle.Fill().gameObject;
        }
    }
}
