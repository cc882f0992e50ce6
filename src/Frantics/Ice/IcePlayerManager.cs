using System.Collections.Generic;
using System.Linq;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Ice
{
    /// <summary>
    /// Server-side owner of the players on the ice mountain: it routes tilt and button input,
    /// takes out the players who drop below the mountain, and runs the win countdown once one
    /// player is left standing (or all who are left stand in one tower). When the countdown ends,
    /// or the round's time runs out, each player still on the mountain scores.
    /// </summary>
    public class IcePlayerManager : ServerPlayerManager, IIceSceneContextInjector
    {
        /// <summary>
        /// A player below this height has dropped off the mountain.
        /// </summary>
        [SerializeField]
        private float m_FallHeight = 10f;

        /// <summary>
        /// Points for each player still on the mountain when the round is won.
        /// </summary>
        [SerializeField]
        private int m_PointsForSurviving = 1;

        private bool m_ControllsAreDisabled;
        private bool m_RoundRunning;
        private bool m_RoundEnded;
        private bool m_WinCountdownRunning;
        private bool m_WinCountdownSolo;
        private IceServerUI m_IceServerUI;

        public IceSceneContext IceSceneContext { get; set; }

        /// <summary>
        /// While set, tilting and the button do nothing; it also toggles every player's action
        /// button on the phone.
        /// </summary>
        public bool ControllsAreDisabled
        {
            get { return m_ControllsAreDisabled; }
            set
            {
                m_ControllsAreDisabled = value;
                foreach (ServerPlayer p in Players)
                {
                    p.BaseClientState.ActionButtonInteractable = !value && p.CurrentState == IcePlayer.EPlayerState.FreeMoving;
                }
            }
        }

        private IceServerUI IceServerUI
        {
            get
            {
                if (m_IceServerUI == null)
                {
                    m_IceServerUI = IceSceneContext.GetComponentInChildren<IceServerUI>();
                }
                return m_IceServerUI;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<IceGyroAxisMessageEvent>(OnGyroAxisMessage);
            KNEvents.Instance.AddListener<IceButtonDownMessageEvent>(OnButtonDownMessage);
        }

        protected override void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<IceGyroAxisMessageEvent>(OnGyroAxisMessage);
            KNEvents.Instance.RemoveListener<IceButtonDownMessageEvent>(OnButtonDownMessage);
            base.OnDestroy();
        }

        private void OnGyroAxisMessage(IceGyroAxisMessageEvent e)
        {
            if (!m_ControllsAreDisabled)
            {
                UpdateMovementForID(e.PlayerGuid, e.Message);
            }
        }

        private void OnButtonDownMessage(IceButtonDownMessageEvent e)
        {
            IcePlayer player = GetPlayerFromGuid(e.PlayerGuid) as IcePlayer;
            if (!m_ControllsAreDisabled && player != null)
            {
                player.Jump();
            }
        }

        #region Round
        /// <summary>
        /// Before the round's intro: everyone back on the mountain, standing still.
        /// </summary>
        public void StartRound()
        {
            m_RoundRunning = false;
            m_RoundEnded = false;
            StopWinCountdown();
            ResetPlayers();
        }

        /// <summary>
        /// The round is on: everyone slides.
        /// </summary>
        public void StartMainGame()
        {
            m_RoundRunning = true;
            ChangeAllPlayerState(IcePlayer.EPlayerState.FreeMoving);
        }

        /// <summary>
        /// The round's time is up: whoever is still on the mountain scores.
        /// </summary>
        public void OnGameTimerFinished()
        {
            if (m_RoundRunning && !m_RoundEnded)
            {
                EndRound(true, "time up");
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!m_RoundRunning || m_RoundEnded)
            {
                return;
            }

            foreach (IcePlayer player in Players.Cast<IcePlayer>().Where(p => p.IsAlive).ToList())
            {
                if (player.cachedTransform.position.y < m_FallHeight)
                {
                    D.GameLog("Ice: " + player.PlayerData.PlayerName + " fell off the mountain");
                    player.Fall();
                }
            }

            List<IcePlayer> alive = Players.Cast<IcePlayer>().Where(p => p.IsAlive).ToList();
            if (alive.Count == 0)
            {
                EndRound(false, "everybody fell");
                return;
            }

            bool solo = alive.Count == 1;
            bool oneStack = !solo && alive.All(p => p.StackBottom == alive[0].StackBottom);
            if (solo || oneStack)
            {
                if (!m_WinCountdownRunning || m_WinCountdownSolo != solo)
                {
                    StartWinCountdown(solo);
                }
            }
            else if (m_WinCountdownRunning)
            {
                StopWinCountdown();
            }
        }

        private void StartWinCountdown(bool solo)
        {
            m_WinCountdownRunning = true;
            m_WinCountdownSolo = solo;
            D.GameLog("Ice: win countdown started (" + (solo ? "last one standing" : "one stack left") + ")");
            IceServerUI.StartWinCountdown(solo, OnWinCountdownFinished);
        }

        private void StopWinCountdown()
        {
            if (m_WinCountdownRunning)
            {
                m_WinCountdownRunning = false;
                IceServerUI.StopWinCountDown();
            }
        }

        private void OnWinCountdownFinished()
        {
            if (m_WinCountdownRunning && m_RoundRunning && !m_RoundEnded)
            {
                m_WinCountdownRunning = false;
                EndRound(true, m_WinCountdownSolo ? "last one standing" : "the stack");
                KNEvents.Instance.Raise(new RoundEndedEvent());
            }
        }

        /// <summary>
        /// Stops the players; with award set, every player still on the mountain scores.
        /// </summary>
        private void EndRound(bool award, string reason)
        {
            m_RoundEnded = true;
            m_RoundRunning = false;
            StopWinCountdown();

            List<IcePlayer> alive = Players.Cast<IcePlayer>().Where(p => p.IsAlive).ToList();
            D.GameLog("Ice: round " + SceneContext.GameState.CurrentRound + " over (" + reason + "), on the mountain: "
                + (alive.Count == 0 ? "nobody" : string.Join(", ", alive.Select(p => p.PlayerData.PlayerName).ToArray())));

            foreach (IcePlayer player in alive)
            {
                if (award)
                {
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
                    {
                        PlayerIndex = player.PlayerID,
                        Addition = m_PointsForSurviving * player.ScoreMultiplier,
                        RoundNumber = SceneContext.GameState.CurrentRound
                    });
                }
                player.ChangeState(IcePlayer.EPlayerState.Idle);
            }

            UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);
        }
        #endregion
    }
}
