/*
 * Bot for the Hot game that plays by raising the same input events a client would, each tagged
 * with its player's guid. InitializeAI injects the scene context, registers an action-button state
 * whose update holds or releases the speeder from the vehicle frame's tilt, listens for state
 * updates addressed to this player, and prebuilds the three event objects that are then reused.
 * During player choice it picks another alive player, sends an unaccepted gift request, then
 * accepts the same target.
 */
using System.Collections;
using System.Linq;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.AI;
using UnityEngine;

namespace Frantics.Hot
{
    public class HotAI : BaseAI, IHotSceneContextInjector
    {
        private HotGiftPartRequestEvent m_GiftEvent;

        private HotButtonDownMessageEvent m_ButtonDownEvent;
        private HotButtonUpMessageEvent m_ButtonUpEvent;

        private bool m_IsSpeederDown;
        /// <summary>
        /// Raises a down or up event only on an actual change, so assigning the same value every
        /// update sends nothing.
        /// </summary>
        private bool IsSpeederDown
        {
            get { return m_IsSpeederDown; }
            set
            {
                if (m_IsSpeederDown != value)
                {
                    m_IsSpeederDown = value;
                    if (m_IsSpeederDown)
                        KNEvents.Instance.Raise(m_ButtonDownEvent);
                    else
                        KNEvents.Instance.Raise(m_ButtonUpEvent);
                }
            }
        }

        protected override void InitializeAI()
        {
            base.InitializeAI();

            this.Inject(this.gameObject);

            CreateCoroutineState(UIClientStates.ACTION_BUTTON, OnMoveUpdate, OnMoveEnter, OnMoveExit);
      		
            KNEvents.Instance.AddListener<HotStateUpdateMessageEvent>(OnClientStateUpdated);

            m_GiftEvent = new HotGiftPartRequestEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new GiftPartRequestMessage()
            };

            m_ButtonDownEvent = new HotButtonDownMessageEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new ButtonDownMessage()
            };

            m_ButtonUpEvent = new HotButtonUpMessageEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new ButtonUpMessage()
            };
        }

        public HotSceneContext HotSceneContext { get; set; }

        private void OnClientStateUpdated(HotStateUpdateMessageEvent e)
        {
            // Unity's equality reports destroyed objects as null, so the listener removes itself
            // on the first event after this bot is destroyed.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<HotStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            if (Player.Guid != e.PlayerGuid)
            {
                return;
            }

            // Feeding the message into SetClientState drives the bot's states, including the
            // action-button state.
            SetClientState(e.Message);
        }

        private HotPlayer HPlayer { get { return (HotPlayer)Player; } }

        private IEnumerator OnMoveEnter(FSMState from)
        {
            IsSpeederDown = true;
            yield break;
        }

        /// <summary>
        /// Leaving the action-button state always releases the speeder.
        /// </summary>
        private void OnMoveExit(FSMState to)
        {
            IsSpeederDown = false;
        }

        private void OnMoveUpdate()
        {
            float fromZero = HPlayer.Frame.transform.eulerAngles.z;
            // eulerAngles are in [0, 360), so the button is held when the frame is tilted under 45
            // degrees one way or under 80 the other: z = 30 or z = 300 holds, z = 200 releases.
            IsSpeederDown = (fromZero >= 0 && fromZero < 45) || (fromZero <= 360 && fromZero > 360 - 80);
        }

        protected override IEnumerator OnEnterPlayerChoice(FSMState fromState)
        {
            yield return new WaitForSeconds(Random.Range(1f, 2.5f));

            // Candidates are the alive players other than this bot.
            string randomPlayer = Player.BaseClientState.AlivePlayerGUIDs.Where(g => g != Player.Guid).Random();
            // The same reused event is sent twice, first as a proposal, then accepted for the same
            // target 1.5 s later.
            m_GiftEvent.Message.Accepted = false;
            m_GiftEvent.Message.TargetPlayerGuid = randomPlayer;
            KNEvents.Instance.Raise(m_GiftEvent);

            yield return new WaitForSeconds(1.5f);
            m_GiftEvent.Message.Accepted = true;
            KNEvents.Instance.Raise(m_GiftEvent);
        }
    }
}
