/*
 * Runs the server-side player flow for Bouncy on top of ServerPlayerManager. Initialise picks a
 * spawn layout from the in-game player count, and spawning places each player's grabber claw above
 * them. Gyro messages from the event bus feed movement updates, and PlayerDied and
 * PlayerPickedUpDynamite react to gameplay events. CheckActivePlayersWithinBounds is polled to
 * decide when a round ends and who won. It keeps the win countdown in fields that persist between
 * calls and syncs it to the countdown UI and client states.
 */
using Frantics.PlayerComponents;
using Frantics.UI;
using UnityEngine;
using GalvoNor;
using System.Collections.Generic;
using System.Linq;
using Frantics.Core;

namespace Frantics.Bouncy {

    public class BouncyPlayerManager : ServerPlayerManager, IBouncySceneContextInjector
    {
        /// <summary>
        /// Spawn layouts: the three-player set is used only when exactly three players are in game,
        /// and the four-player set for any other count.
        /// </summary>
        [SerializeField]
        private SpawnManager m_Spawns4Players;
        [SerializeField]
        private SpawnManager m_Spawns3Players;

        /// <summary>
        /// Win countdown state kept between calls of CheckActivePlayersWithinBounds. The timer sums
        /// the Time.deltaTime of every call after the one that started it.
        /// </summary>
        private bool b_WinCountdownActive;
        private float m_WinTimer;
        private int m_LastWinTimerDisplay;
        private CountdownUI m_WinCountdownUI;

        private bool m_HasShownDynamiteTutorial;

        public BouncySceneContext BouncySceneContext { get; set; }

        /// <summary>
        /// Claw animators indexed by PlayerID; a player whose ID lies past the end of the list
        /// simply gets no claw.
        /// </summary>
        public List<Animator> m_GrabberAnimators;
        public CountdownUI WinCountdownUI {
            get {
                return m_WinCountdownUI;
            }
        }
        public List<int> RoundWinners { get; private set; }

        protected override void Awake() {
            base.Awake();
            this.Inject(gameObject);
            KNEvents.Instance.AddListener<BouncyGyroAxisMessageEvent>(OnGyroAxisMessage);
        }

        public override void Initialise() {
            int numberOfPlayers = MyNetworkManager.Instance.GetIngamePlayers().Count;
            // Example: 3 in-game players use m_Spawns3Players, while 2 or 4 use m_Spawns4Players.
            // The layout is set before base.Initialise runs.
            PlayerSpawnManager = numberOfPlayers == 3 ? m_Spawns3Players : m_Spawns4Players;
            base.Initialise();
        }

        public override void SpawnPlayerToPosition(string guid) {
            base.SpawnPlayerToPosition(guid);
            ServerPlayer player = GetPlayerFromGuid(guid);
            // Index guard: with three animators, PlayerID 3 yields null and the claw step is
            // skipped. Unity's bool check also skips a destroyed animator.
            Animator animator = m_GrabberAnimators.Count > player.PlayerID ? m_GrabberAnimators[player.PlayerID] : null;
            if(animator) {
                animator.transform.position = player.transform.position + Vector3.up * BouncyRules.Instance.GrabberClawYPosOffset;
                animator.SetTrigger("Idle");
            }
        }
		public override void ResetPlayers(){
			base.ResetPlayers();
		}

        public void ActivateGrabberClaw(BouncyPlayer player) {
            Animator clawAnim = m_GrabberAnimators.Count > player.PlayerID ? m_GrabberAnimators[player.PlayerID] : null;
            if (clawAnim) {
                clawAnim.SetTrigger("Activate");
                AudioHelper.PlayAudio(AudioList.Sounds.BOUNCY_CLAWOPENS);
            }
        }
		
        private void OnGyroAxisMessage(BouncyGyroAxisMessageEvent e)
        {
            UpdateMovementForID(e.PlayerGuid, e.Message);
        }

        public void PlayerDied()
        {
            D.GameLog("PlayerDied - currentRound: " + BouncySceneContext.GameState.CurrentRound + ", playersAlive: " + Players.Count(p => ((BouncyPlayer)p).IsInFreeMovingState && p.IsActive));
			// Once UpdateAlivePlayers has run, exactly one entry left in AlivePlayers hides the
			// spikes.
			UpdateAlivePlayers();
            if(AlivePlayers.Count == 1) {
                ((BouncyGameState)BouncySceneContext.GameState).HideSpikes();
            }
        }

        public void PlayerPickedUpDynamite()
        {
            D.GameLog("PlayerPickedUpDynamite - currentRound: " + BouncySceneContext.GameState.CurrentRound 
                + ", playersAlive: " + Players.Count(p => ((BouncyPlayer)p).IsInFreeMovingState && p.IsActive));
            int numberOfAlive = Players.Count(p => ((BouncyPlayer)p).IsInFreeMovingState && p.IsActive);
            // All of these must hold: prefs allow it, the config is a tutorial, the round is past
            // 0, this manager has not shown it yet, and two or more players are active and
            // free-moving.
            bool validToDisplay = ShouldShowDynamiteTutorial && BouncySceneContext.Config.IsTutorial && BouncySceneContext.GameState.CurrentRound > 0 && !m_HasShownDynamiteTutorial && numberOfAlive > 1;
            if (validToDisplay) {
                BouncySceneContext.SpecificTutorial.StartDynamiteTutorial();
                // The flag is set both locally and in saved prefs, so ONLY_FIRST_PACK mode will
                // not show the tutorial again.
                m_HasShownDynamiteTutorial = true;
				ServerPrefs.Instance.ShownDynamiteTutorial = true;
				ServerPrefs.Instance.Save();
            }
        }
        private bool ShouldShowDynamiteTutorial {
            get {
                D.GameLog("ShouldShowDynamiteTutorial - tutmode: " + ServerPrefs.Instance.TutorialMode + ", ShownDynamiteTutorial: " + ServerPrefs.Instance.ShownDynamiteTutorial);
            // && binds tighter than ||, so TUTORIAL_MODE_ALWAYS allows the tutorial regardless of
            // the saved flag. ONLY_FIRST_PACK allows it only while ShownDynamiteTutorial is false.
            return ServerPrefs.Instance.TutorialMode == ServerPrefs.TUTORIAL_MODE_ALWAYS || ServerPrefs.Instance.TutorialMode == ServerPrefs.TUTORIAL_MODE_ONLY_FIRST_PACK && !ServerPrefs.Instance.ShownDynamiteTutorial;
            }
        }

        public void SetRoundWinners(List<int> winnerIDs)
        {
            RoundWinners = winnerIDs;
        }

        /// <summary>
        /// Polled repeatedly; returns true when the round is over and RoundWinners is set. With no
        /// active alive player, the round ends at once with an empty winner list. Exactly one such
        /// player starts or advances the win countdown, and two or more cancel it. Winners are
        /// indices into Players, not PlayerID values.
        /// </summary>
        public bool CheckActivePlayersWithinBounds()
        {
            bool hasNoWinners = true;
            List<int> activePlayerIDs = new List<int>();

            for (int i = 0; i < Players.Count; i++)
            {
                if (Players[i].IsActive && ((BouncyPlayer)Players[i]).IsAlive)
                {
                    activePlayerIDs.Add(i);
                    hasNoWinners = false;
                }

            }

            if (hasNoWinners)
            {
                RoundWinners = new List<int>();
                return true;
            }

            if (activePlayerIDs.Count == 1)
            {
                if (b_WinCountdownActive)
                {
                    m_WinTimer += Time.deltaTime;

                    // Whole seconds left, truncated: with RoundEndTimeDelay 1 and 0.4s elapsed,
                    // (int)0.6 gives 0.
                    int newTimerDisplay = (int)(BouncyRules.Instance.RoundEndTimeDelay - m_WinTimer);
                    if (m_LastWinTimerDisplay != newTimerDisplay)
                    {
                        m_LastWinTimerDisplay = newTimerDisplay;
                    }

                    if (m_WinTimer >= BouncyRules.Instance.RoundEndTimeDelay)
                    {
                        SetRoundWinners(activePlayerIDs);

                        m_WinTimer = 0;
                        m_LastWinTimerDisplay = 0;

                        ForAllClientStates<BouncyClientState>((s) => s.CountdownTime = -1);

                        return true;
                    }
                }
                else
                {
                    // The first call with a lone survivor only starts the countdown; elapsed time
                    // is added from the next call on.
                    b_WinCountdownActive = true;
                    m_WinTimer = 0;
                    m_LastWinTimerDisplay = 0;

                    int newTimerDisplay = (int)(BouncyRules.Instance.RoundEndTimeDelay - m_WinTimer);
                    if(m_WinCountdownUI == null) {
                        m_WinCountdownUI = BouncySceneContext.ServerUI.GetCountdown();
                    }

                    m_WinCountdownUI.ShowCountdownWithSeconds(newTimerDisplay, CountdownUI.CountdownStyle.CLOCK);

                    // Update clients to be synced with countdown.
                    for (int i = 0; i < Players.Count; i++)
                    {
                        ServerPlayer player = Players[i];
                        // Only players not in the free-moving state get the countdown value pushed
                        // to their client state.
                        if (!((BouncyPlayer)player).IsInFreeMovingState)
                        {
                            ((BouncyPlayer)player).ClientState.CountdownTime = newTimerDisplay;
                        }
                    }
                }
                
            }
            else
            {
                // With two or more survivors, clients drop the countdown, and the next lone
                // survivor restarts it from zero.
                ForAllClientStates<BouncyClientState>((s) => s.CountdownTime = -1);

                b_WinCountdownActive = false;
            }

            return false;
        }

        public override void SwitchPlayersToRoundResult()
        {
            Players.ForEach(p => {
                p.HideAllSabotageIcons();
            });
            this.ForEach<ServerPlayer>(p => p.AvatarView.HandOrganizer.SetHandTargets(null, null));
            this.ForEach<ServerPlayer>(p => p.AvatarView.Animator.SetTrigger("Win"));
        }
    }

}
