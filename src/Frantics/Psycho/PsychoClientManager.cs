/*
 * Runs the client side of the Psycho game: it feeds state-update messages into its
 * PsychoClientState and forwards local button presses to the server as ButtonDownMessage on the
 * reliable channel. Listeners added in Awake are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;

namespace Frantics.Psycho
{
	public class PsychoClientManager : BaseClientManager, IPsychoClientSceneContextInjector
	{
		public PsychoClientSceneContext PsychoClientSceneContext { get; set; }

		public PsychoClientManager()
		{

		}

		protected override BaseClientState InstantiateClientState()
		{
			return new PsychoClientState();
		}

		protected override void Awake()
		{
			base.Awake();

			this.Inject(this.gameObject);
         
         KNEvents.Instance.AddListener<PsychoStateUpdateMessageEvent>(OnClientStateUpdated);
         KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<PsychoStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonDownEvent);
		}

		void OnClientStateUpdated(PsychoStateUpdateMessageEvent e)
		{
			UpdateState(e.NetworkReader);
		}

		void OnButtonDownEvent(OnButtonPressedEvent e)
		{
			// Uses the LevelNetworking of the context injected in Awake; the pressed button's id
			// is sent unchanged.
			PsychoClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}
	}
}
