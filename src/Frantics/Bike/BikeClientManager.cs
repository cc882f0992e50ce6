/*
 * Client-side bridge for the bike level. Incoming bike state updates are applied through the base
 * UpdateState. Local button presses and releases are sent to the server as reliable ButtonDown and
 * ButtonUp messages carrying the button id. Listeners are registered in Awake after injection,
 * because the send handlers read LevelNetworking from the injected context.
 */
using Frantics.UIClient;
using GalvoNor;
using UnityEngine.Networking;

namespace Frantics.Bike
{
	public class BikeClientManager : BaseClientManager, IBikeClientSceneContextInjector
	{
		public BikeClientSceneContext BikeClientSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);

			KNEvents.Instance.AddListener<BikeStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
			KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonUpEvent);
		}

		private void OnClientStateUpdated(BikeStateUpdateMessageEvent e)
		{
			UpdateState(e.NetworkReader);
		}

		/// <summary>
		/// Lets the base manager create its client state as the bike-specific type.
		/// </summary>
		protected override BaseClientState InstantiateClientState()
		{
			return new BikeClientState();
		}

		private void OnButtonDownEvent(OnButtonPressedEvent e)
		{
			this.BikeClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage() { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}

		private void OnButtonUpEvent(OnButtonReleasedEvent e)
		{
			this.BikeClientSceneContext.LevelNetworking.SendToServer(new ButtonUpMessage() { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}
	}
}
