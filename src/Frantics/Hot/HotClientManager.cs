/*
 * Connects the Hot client's local input to the server. Button press and release events and player
 * choices become reliable messages sent through the scene's level networking, and incoming
 * state-update messages are passed to the base UpdateState. Awake injects the scene context before
 * subscribing, because every handler reads it.
 */
using UnityEngine;
using GalvoNor;
using Frantics.UI;
using Frantics.UIClient;

namespace Frantics.Hot
{
    public class HotClientManager : BaseClientManager, IHotClientSceneContextInjector
    {
        /// <summary>
        /// Returns the Hot-specific state type, starting from the defaults set in its constructor.
        /// </summary>
        protected override BaseClientState InstantiateClientState()
        {
            return new HotClientState();
        }

        #region Accessors

        public HotClientSceneContext HotClientSceneContext { get; set; }

        #endregion

        #region Unity

        protected override void Awake()
        {
            base.Awake();

            this.Inject(this.gameObject);

            KNEvents.Instance.AddListener<OnButtonPressedEvent>(this.OnButtonDownEvent);
            KNEvents.Instance.AddListener<OnButtonReleasedEvent>(this.OnButtonUpEvent);

            // Populate the Game specific network event
            KNEvents.Instance.AddListener<HotStateUpdateMessageEvent>(OnClientStateUpdated);
        }

        #endregion

        #region Events

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            this.HotClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage() { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
        }

        private void OnButtonUpEvent(OnButtonReleasedEvent e)
        {
            this.HotClientSceneContext.LevelNetworking.SendToServer(new ButtonUpMessage() { ButtonId = e.ButtonID }, NetworkSender.Channel.Reliable);
        }

        /// <summary>
        /// Sends the chosen target player's GUID together with whether the gift was accepted.
        /// </summary>
        protected override void OnPlayerChoiceEvent(PlayerChoiceEvent e)
        {
            this.HotClientSceneContext.LevelNetworking.SendToServer(new GiftPartRequestMessage() { TargetPlayerGuid = e.TargetPlayerGuid, Accepted = e.Accepted }, NetworkSender.Channel.Reliable);
        }

        #region Server Events

        /// <summary>
        /// The message's network reader is handed to the base UpdateState.
        /// </summary>
        private void OnClientStateUpdated(HotStateUpdateMessageEvent e)
        {
            this.UpdateState(e.NetworkReader);
        }

        #endregion

        #endregion
    }
}
