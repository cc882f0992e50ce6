/*
 * Server-side auction avatar driven by four states that Awake creates. Wake-up spawns and tints a
 * paddle and starts idle thinking sounds, and a valid bid moves the player to the bid state. Win
 * and lose set animations and the client UI state. A BidMessageEvent is filtered to this player's
 * Guid and checked against coins and stands. It is then written into the synced AuctionClientState
 * and re-raised as an Auction_PlayerPlaceBidEvent for the player manager. The paddle exists only
 * after wake-up, so Hide and LosePaddle depend on that state having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Frantics.Boosts;
using Frantics.Core;
using Frantics.UIServer;
using GalvoNor;
using UnityEngine;

namespace Frantics.Auction
{
    public class AuctionPlayer : PlayerComponents.ServerPlayer, IAuctionSceneContextInjector
    {
        FSMState m_WakeUpState;
        FSMState m_BidState;
        FSMState m_WinState;
        FSMState m_LoseState;

        public AuctionSceneContext AuctionSceneContext { get; set; }

        [SerializeField] GameObject m_Paddle_Prefab;
        [SerializeField] float m_ExplosionTime = 0.1f;
        /// <summary>
        /// Cleared on the first accepted bid to end the ThinkingSounds loop.
        /// </summary>
        bool m_PlayThinkingSoundsLoop = true;

        [SerializeField] GameObject m_ExplosionEffect;
        [SerializeField] UIAuctionCoinsSpentWidget m_CoinsSpentWidgetPrefab;
        UIAuctionCoinsSpentWidget m_CoinsSpentWidget;

        GameObject paddle;

        //Players States
        public enum EPlayerState
        {
            /// <summary>
            /// Values start at 3, so BID, WIN and LOSE are 4, 5 and 6.
            /// </summary>
            WAKE_UP = 3,
            BID,
            WIN,
            LOSE
        }

        public AuctionClientState ClientState
        {
            get { return (AuctionClientState) BaseClientState; }
        }

        public override UIClient.BaseClientState CreateSyncState()
        {
            return new AuctionClientState();
        }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            m_WakeUpState = CreateState(EPlayerState.WAKE_UP, null, OnWakeUpEnter, null);
            m_BidState = CreateState(EPlayerState.BID, null, OnBidEnter, OnBidExit);
            m_WinState = CreateState(EPlayerState.WIN, null, OnWinEnter, null);
            m_LoseState = CreateState(EPlayerState.LOSE, null, OnLoseEnter, null);

            KNEvents.Instance.AddListener<BidMessageEvent>(OnPlayerPlaceBid);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<BidMessageEvent>(OnPlayerPlaceBid);
        }

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();

            // Parented to the server UI avatars panel and kept hidden until ShowCoinsSpentWidget;
            // that method and HideCoinsSpentWidget need this to have run.
            m_CoinsSpentWidget =
                Instantiate(m_CoinsSpentWidgetPrefab, AuctionSceneContext.ServerUI.AvatarsPanel);
            m_CoinsSpentWidget.gameObject.SetActive(false);

        }

        /// <summary>
        /// With onlyShowPhoto the name is hidden, the mode is None and the waiting marker is forced
        /// off; otherwise the mode comes from the player manager, which returns ScoreNumberSide
        /// unless overridden.
        /// </summary>
        public void ShowAvatarWidget(bool isWaitingForReady = false, bool onlyShowPhoto = false)
        {
            if (AvatarWidget != null)
            {
                AvatarWidget.ShowName = !onlyShowPhoto;
                AvatarWidget.AnimalMode = AnimalDisplayMode.Hidden;
                AvatarWidget.ShowPhoto = true;
                AvatarWidget.Mode = onlyShowPhoto
                    ? DisplayMode.None
                    : AuctionSceneContext.SpecificPlayerManager.GetAvatarWidgetDisplayMode();
                AvatarWidget.IsWaitingForReady = !onlyShowPhoto && isWaitingForReady;
                AvatarWidget.WidgetScale = SceneContext.ServerUI.WidgetSetup.WidgetScale;
            }
        }

        /// <summary>
        /// Places the widget relative to this player's transform at the manager's coins-spent
        /// offset and tints its colored parts with this player's data.
        /// </summary>
        public void ShowCoinsSpentWidget(int coinsSpent)
        {
            m_CoinsSpentWidget.gameObject.SetActive(true);
            m_CoinsSpentWidget.Initialize(transform, AuctionSceneContext.SpecificPlayerManager.GetCoinsSpentWidgetOffset(),
                coinsSpent);

            foreach (var coloredElement in m_CoinsSpentWidget.GetComponentsInChildren<UI.PlayerColoredGraphic>())
            {
                coloredElement.SetPlayer(PlayerData);
            }
        }

        public void HideCoinsSpentWidget()
        {
            m_CoinsSpentWidget.Hide();
        }

        /// <summary>
        /// Plays a thinking sound after each realtime wait of 6.06 to 9.09 seconds. The flag is
        /// checked only before a wait, so a wait already running when a bid arrives still ends in
        /// one more sound.
        /// </summary>
        IEnumerator ThinkingSounds()
        {
            while (m_PlayThinkingSoundsLoop)
            {
                yield return new Core.WaitForPlatypusRealtime(UnityEngine.Random.Range(6.06f, 9.09f));
                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_THINKING,
                    AvatarInfo.AvatarID);

            }
            yield return null;
        }

        void OnPlayerPlaceBid(BidMessageEvent e)
        {
            // Every AuctionPlayer receives every bid message, so only the one whose Guid matches
            // handles it.
            if (e.PlayerGuid != Guid)
                return;

            // The bid must be between 0 and the current coin count; with 10 coins, 11 or -1 is
            // dropped without changing state or raising an event.
            if (e.Message.BidValue < 0 || e.Message.BidValue > PlayerData.CoinsCount)
                return;

            // A stand of -1 means no stand was chosen and is accepted; any other value must index
            // the offered Boosts.
            if (e.Message.SelectedStand != -1 &&
                (e.Message.SelectedStand < 0 || ClientState.Boosts == null ||
                 e.Message.SelectedStand >= ClientState.Boosts.Length))
                return;

            m_PlayThinkingSoundsLoop = false;
            ClientState.SelectedStand = e.Message.SelectedStand;
            ClientState.Bid = e.Message.BidValue;
            ClientState.UIState = AuctionUIClientStates.BID_ITEM;

            ShowAvatarWidget(false, false);

            // AuctionPlayerManager listens for this event to record the bid and check whether the
            // auction is over.
            KNEvents.Instance.Raise(
                new Auction_PlayerPlaceBidEvent(this.gameObject, PlayerID, e.Message.BidValue, e.Message.SelectedStand));
            ChangeState(m_BidState);
        }

        void OnWakeUpEnter(FSMState fromState)
        {
            StartCoroutine(AvatarView.DelayTrigger("Wakeup", UnityEngine.Random.Range(0.1f, 1.5f)));

            // Instantiated as a child that keeps its local transform; Hide and the delayed detach
            // in Paddle use this reference.
            paddle = UnityEngine.Object.Instantiate(m_Paddle_Prefab, this.gameObject.transform, false);
            paddle.GetComponent<AuctionPaddleColor>().ChangeMaterialColor(PlayerData.AvatarColor);

            foreach (var itemAttacher in paddle.GetComponents<AvatarItemAttacher>())
                AttachItem(itemAttacher);

            StartCoroutine(ThinkingSounds());
        }

        void OnBidEnter(FSMState fromState)
        {
            AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXCITED,
                AvatarInfo.AvatarID);

            AvatarView.TriggerAnimation("Bid");
        }

        void OnBidExit(FSMState toState)
        {
            ShowAvatarWidget(false, false);
        }

        void OnWinEnter(FSMState fromState)
        {
            AvatarView.SetParameter("RandomOffset", UnityEngine.Random.value);
            AvatarView.TriggerAnimation("Win");

            ClientState.UIState = AuctionUIClientStates.WIN;
        }

        void OnLoseEnter(FSMState fromState)
        {
            AvatarView.SetParameter("RandomOffset", UnityEngine.Random.value);
            AvatarView.TriggerAnimation("Lose");
            ClientState.UIState = AuctionUIClientStates.LOSE;
        }


        public void Catapult(Transform target, float delay = 2f)
        {
            StartCoroutine(DelayedCatapult(target, -Vector3.up * 0.5f, m_ExplosionEffect, m_ExplosionTime, delay));
        }

        public void LosePaddle(float delay = 2f)
        {
            StartCoroutine(Paddle(delay));
        }

        /// <summary>
        /// Waits delay seconds of scaled game time, then detaches the paddle's attacher.
        /// </summary>
        IEnumerator Paddle(float delay = 2f)
        {
            yield return new WaitForSeconds(delay);
            DetachItem(paddle.GetComponent<AvatarItemAttacher>());
            yield return null;
        }

        public void Hide()
        {
            paddle.SetActive(false);
            this.gameObject.SetActive(false);
        }
    }
}
