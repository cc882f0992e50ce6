/*
 * Client-side manager for Chu that owns a ChuClientState. It feeds incoming state updates into
 * UpdateState. It forwards UI button presses and releases to the server as reliable ButtonDown and
 * ButtonUp messages.
 */
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.Audio;
using UnityEngine;

namespace Frantics.Chu
{
	public class ChuClientManager : BaseClientManager, IChuClientSceneContextInjector
	{
		public ChuClientSceneContext ChuClientSceneContext { get; set; }

		protected override BaseClientState InstantiateClientState()
		{
			return new ChuClientState();
		}

		protected override void Awake()
		{
			base.Awake();
			ChuClientSceneContextInjector.Inject(this, gameObject);

			// Listeners added here are removed in OnDestroy.
			KNEvents.Instance.AddListener<ChuStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
			KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonUpEvent);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			KNEvents.Instance.RemoveListener<ChuStateUpdateMessageEvent>(OnClientStateUpdated);
			KNEvents.Instance.RemoveListener<OnButtonPressedEvent>(OnButtonDownEvent);
			KNEvents.Instance.RemoveListener<OnButtonReleasedEvent>(OnButtonUpEvent);
		}

		protected override void Update()
		{
			base.Update();

			// The Space key sends a ButtonDown with ButtonId 0, separate from the UI button
			// events.
			if (Input.GetKeyDown(KeyCode.Space))
			{
				ChuClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage() { ButtonId = 0 }, NetworkSender.Channel.Reliable);
			}
		}

		private void OnClientStateUpdated(ChuStateUpdateMessageEvent e)
		{
			UpdateState(e.NetworkReader);
		}

		private void OnButtonDownEvent(OnButtonPressedEvent e)
		{
			ChuClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage() { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}

		private void OnButtonUpEvent(OnButtonReleasedEvent e)
		{
			ChuClientSceneContext.LevelNetworking.SendToServer(new ButtonUpMessage() { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
		}
	}
}
