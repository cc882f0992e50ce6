/*
 * Client manager for the Walk scene. It creates a WalkClientState, applies server state updates
 * from the network reader, sends every button press to the server as a reliable ButtonDownMessage,
 * and hides the client UI when a hand-off completes. Every frame it also hides the client UI while
 * the active scene, with "_client" removed from its name, is one of the selectable intermezzos,
 * and shows it otherwise.
 */
using UnityEngine;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.SceneManagement;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;

namespace Frantics.Walk
{
	public class WalkClientManager : BaseClientManager, IWalkClientSceneContextInjector
	{
		public WalkClientSceneContext WalkClientSceneContext { get; set; }

		protected override BaseClientState InstantiateClientState()
		{
			return new WalkClientState();
		}
		
		protected override void Awake()
		{
			base.Awake();
			WalkClientSceneContextInjector.Inject(this, gameObject);

			KNEvents.Instance.AddListener<WalkStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.AddListener<WalkHandOffCompleteMessageEvent>(OnWalkHandOffComplete);
			KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
        }

		protected override void Update()
		{	
			base.Update();

			Scene activeScene = SceneManager.GetActiveScene();
            bool isIntermezzo = false;
            // For example "Walk_client" becomes "Walk"; Replace removes every occurrence of
            // "_client", not only a trailing one.
            string activeSceneNameWithoutClientExtention = activeScene.name.Replace("_client", string.Empty);
            var intermezzoScenes = FranticsSettings.FlowConfig.GetSelectableIntermezzos(true);
            for (int i = 0; i < intermezzoScenes.Count; i++)
            {
                if (activeSceneNameWithoutClientExtention == intermezzoScenes[i])
                {
                    isIntermezzo = true;
                    break;
                }
            }          
            // Runs every frame, so the hide done in OnWalkHandOffComplete is overridden on the
            // next frame unless the scene is an intermezzo.
            ClientSceneContext.ClientUI.cachedGameObject.SetActive(!isIntermezzo);
        }

		private void OnClientStateUpdated(WalkStateUpdateMessageEvent e)
		{
			UpdateState(e.NetworkReader);
		}

		private void OnWalkHandOffComplete(WalkHandOffCompleteMessageEvent e)
		{
			ClientSceneContext.ClientUI.cachedGameObject.SetActive(false);
		}


		private void OnButtonDownEvent(OnButtonPressedEvent e)
		{
			ButtonDownMessage msg = new ButtonDownMessage();
			msg.ButtonId = e.ButtonID;

			WalkClientSceneContext.LevelNetworking.SendToServer(msg , NetworkSender.Channel.Reliable);
		}
	}
}
