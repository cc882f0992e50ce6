/*
 * Runs the Flap client side. Incoming FlapStateUpdateMessageEvent data goes into the base client
 * state, and local button press and release events go to the server as reliable ButtonDown and
 * ButtonUp messages carrying the button id.
 */
using UnityEngine;
using Frantics.UIClient;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Flap
{
	public class FlapClientManager : BaseClientManager, IFlapClientSceneContextInjector
	{
		public FlapClientSceneContext FlapClientSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();

			// The button handlers reach the server through FlapClientSceneContext.LevelNetworking,
			// so the context has to be found here before any input arrives.
			FlapClientSceneContextInjector.Inject(this, gameObject);

			KNEvents.Instance.AddListener<FlapStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
			KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonUpEvent);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// All three listeners are removed so that destroyed managers receive no more events.
			KNEvents.Instance.RemoveListener<FlapStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonDownEvent);
			KNEvents.Instance.RemoveListener<OnButtonReleasedEvent>(OnButtonUpEvent);
		}

		protected override BaseClientState InstantiateClientState()
		{
			// Supplies the Flap-specific state that the base manager deserializes updates into.
			return new FlapClientState();
		}

		private void OnClientStateUpdated(FlapStateUpdateMessageEvent e)
		{
			UpdateState(e.NetworkReader);
		}
		private void OnButtonDownEvent(OnButtonPressedEvent e)
		{
			FlapClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}

		private void OnButtonUpEvent(OnButtonReleasedEvent e)
		{
			FlapClientSceneContext.LevelNetworking.SendToServer(new ButtonUpMessage { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}
	}
}
