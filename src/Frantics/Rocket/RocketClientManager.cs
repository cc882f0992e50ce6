/*
 * Connects client input to the server in the rocket scene. In Awake, it gets its scene context and
 * subscribes to state-update, button-press and button-release events. Incoming state messages are
 * applied through UpdateState, while button presses and player gift choices go to the server as
 * RocketPartGiftMessage, ButtonDownMessage and ButtonUpMessage.
 */
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;

namespace Frantics.Rocket
{
    public class RocketClientManager : BaseClientManager, IRocketClientSceneContextInjector
    {
        protected override BaseClientState InstantiateClientState()
        {
            // Supplies the rocket-specific state object used by the base manager.
            return new RocketClientState();
        }

        #region IRocketClientSceneContextInjector
        public RocketClientSceneContext RocketClientSceneContext { get; set; }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            // Injection runs before the listeners are added, because the handlers send through
            // RocketClientSceneContext.LevelNetworking.
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<RocketStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<OnButtonPressedEvent>(OnButtonDownEvent);
            KNEvents.Instance.AddListener<OnButtonReleasedEvent>(OnButtonUpEvent);
        }

        private void OnClientStateUpdated(RocketStateUpdateMessageEvent e)
        {
            UpdateState(e.NetworkReader);
        }

        protected override void OnPlayerChoiceEvent(PlayerChoiceEvent e)
        {
            // Forwards only the target player and the accept flag; the server decides what the
            // choice means.
            RocketClientSceneContext.LevelNetworking.SendToServer(new RocketPartGiftMessage()
            {
                TargetPlayerGuid = e.TargetPlayerGuid,
                Accepted = e.Accepted
            });
        }

        private void OnButtonDownEvent(OnButtonPressedEvent e)
        {
            RocketClientSceneContext.LevelNetworking.SendToServer(new ButtonDownMessage
            {
                ButtonId = e.ButtonID
            });
        }

        private void OnButtonUpEvent(OnButtonReleasedEvent e)
        {
            RocketClientSceneContext.LevelNetworking.SendToServer(new ButtonUpMessage
            {
                ButtonId = e.ButtonID
            });
        }
    }
}
