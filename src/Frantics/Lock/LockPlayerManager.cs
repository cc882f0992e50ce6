/*
 * Runs the server side of a Lock round's player flow. It forwards gyro and button messages to the
 * base player manager, tracks active bombs and the holes their explosions leave, and decides when
 * the round ends. Each player kill restarts a short delayed check of who is alive: if nobody is
 * left, the remaining bombs explode and the round ends; if one player is left, that player either
 * scores at once or the manager waits for the active bombs, optionally with a countdown. The round
 * is finished through FinishRound, either by the last pending bomb exploding or by the countdown
 * running out. m_ActiveBombs is shared by all of these paths and is emptied by ResetPlayers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalvoNor;
using Frantics.PlayerComponents;
using GalvoNor.Audio;
using Frantics.UI;

namespace Frantics.Lock
{
    public class LockPlayerManager : ServerPlayerManager,
        ILockSceneContextInjector
    {
        /// <summary>
        /// Set only when one player is left while bombs are still active. OnBombExploded then
        /// scores the players and finishes the round once m_ActiveBombs empties.
        /// </summary>
        private bool m_WaitForBombsToExplode = false;
        private CountdownUI m_CountdownUI = null;
        private bool m_CountdownActive = false;
        /// <summary>
        /// Holds the last whole second announced. Update lowers it as time passes and plays a tick
        /// each time it drops, so it starts at FinalCountdownDuration.
        /// </summary>
        private int m_CountdownSecondsLeft = 0;
        private float m_CountdownStartTimeStamp = 0f;

        /// <summary>
        /// Holds bombs from activation until they explode or are disabled; the Contains checks keep
        /// each bomb in the list at most once.
        /// </summary>
        private List<LockBomb> m_ActiveBombs = new List<LockBomb>();
        /// <summary>
        /// Holes rented from the pool on each explosion, kept so ResetPlayers can return them all.
        /// </summary>
        private List<GameObject> m_BombHoles = new List<GameObject>();

        /// <summary>
        /// Handle to the pending alive check, kept so a later kill or EndGame can stop it before it
        /// runs.
        /// </summary>
        private System.Collections.IEnumerator m_CheckForDeadPlayersCR;

        #region Getters/Setters
        public LockSceneContext LockSceneContext { get; set; }

        #endregion // Getters/Setters

        #region Methods

        #region SceneContextInjection
        protected override void Awake()
        {
            base.Awake();

            // Fills LockSceneContext, which the bomb, round-ending and countdown code below all
            // read.
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<LockGyroAxisMessageEvent>(OnGyroAxisMessage);
            KNEvents.Instance.AddListener<LockButtonDownMessageEvent>(OnButtonDownMessage);

            // Events
            KNEvents.Instance.AddListener<Lock_PlayerKilled>(OnPlayerKilled);
            KNEvents.Instance.AddListener<Lock_BombActivated>(OnBombActivated);
            KNEvents.Instance.AddListener<Lock_BombExploded>(OnBombExploded);
            KNEvents.Instance.AddListener<Lock_BombDisabled>(OnBombDisabled);
        }

        protected override void OnPlayersInitialized()
        {
            base.OnPlayersInitialized();
            // The countdown UI is fetched only here, so m_CountdownUI stays null until players are
            // initialized; FinishRound and EndGame check for that null.
            m_CountdownUI = LockSceneContext.ServerUI.GetCountdown();
            m_CountdownUI.SetClockColor(LockSceneContext.Config.Minigame.UIColor);
        }

        private void OnButtonDownMessage(LockButtonDownMessageEvent e)
        {
            SetPlayerButtonDown(e.PlayerGuid, e.Message.ButtonId);
        }

        private void OnGyroAxisMessage(LockGyroAxisMessageEvent e)
        {
            UpdateMovementForID(e.PlayerGuid, e.Message);
        }

        private void OnPlayerKilled(Lock_PlayerKilled e)
        {
            // Because each kill restarts the check, several kills within 0.05 s result in a single
            // evaluation of who is alive.
            if (m_CheckForDeadPlayersCR != null)
            {
                StopCoroutine(m_CheckForDeadPlayersCR);
            }

            m_CheckForDeadPlayersCR = CheckForDeadPlayers();
            StartCoroutine(m_CheckForDeadPlayersCR);
        }

        protected override void Update()
        {
            base.Update();

            if (m_CountdownActive)
            {
                float secondsLeft = LockRules.Instance.FinalCountdownDuration - (Time.time - m_CountdownStartTimeStamp);
                // Worked example with a duration of 2 started at t=10. At t=10.5, secondsLeft is
                // 1.5, which is below 2, so the stored value becomes 1 and a tick plays. At t=11.2
                // it is 0.8, the value becomes 0 and a tick plays. At t=12.1 it is -0.1, and the
                // int cast truncates toward zero to give 0 again.
                if (secondsLeft < m_CountdownSecondsLeft)
                {
                    m_CountdownSecondsLeft = (int)secondsLeft;
                    // Once time has run out this branch still fires every frame but stays silent,
                    // until FinishRound clears m_CountdownActive.
                    if (secondsLeft >= 0f)
                    {
                        AudioHelper.PlayAudio(AudioList.Sounds.GEN_TIMER_WARN_SEC);
                    }
                }
            }
        }

        #endregion // SceneContextInjection

        public void RoundEnd()
        {

        }

        #region Bombs
        private void OnBombActivated(Lock_BombActivated e)
        {
            // Skips bombs that are already tracked, so a repeated activation event does not add a
            // duplicate.
            if (!m_ActiveBombs.Contains(e.Bomb))
            {
                m_ActiveBombs.Add(e.Bomb);
            }
        }

        private void OnBombExploded(Lock_BombExploded e)
        {
            if (m_ActiveBombs.Contains(e.Bomb))
            {
                m_ActiveBombs.Remove(e.Bomb);
            }

            // The hole is rented at the bomb's x/z on the y=0 plane, with the prefab's own
            // rotation, and parented to this manager. This happens even for bombs that were not in
            // the active list.
            GameObject bombHole = LockSceneContext.PoolManager.RentObject(((LockServerSpecificAssets)SceneContext.ServerSpecificAssets).BombHolePrefab,
                new Vector3(e.Bomb.cachedTransform.position.x, 0f, e.Bomb.cachedTransform.position.z),
                ((LockServerSpecificAssets)SceneContext.ServerSpecificAssets).BombHolePrefab.transform.rotation,
                this.cachedTransform);
            m_BombHoles.Add(bombHole);

            // The round ends only when CheckForDeadPlayers armed the wait and this was the last
            // active bomb. For example, with two bombs pending, the first explosion leaves a count
            // of 1 and nothing happens; the second explosion scores the players and finishes the
            // round.
            if (m_WaitForBombsToExplode && m_ActiveBombs.Count == 0)
            {
                m_WaitForBombsToExplode = false;
                // Points
                for (int i = 0; i < Players.Count; i++)
                {
                    // Each player for whom GetHaveBeenKilledByBomb is false scores
                    // PointsForSurviving. If the final explosion killed the survivor, this loop
                    // awards nothing to that player.
                    if (!((ILockPlayerBombable)Players[i]).GetHaveBeenKilledByBomb())
                    {
                        KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                        {
                            PlayerIndex = Players[i].PlayerID,
                            Addition = LockRules.Instance.PointsForSurviving,
                            RoundNumber = LockSceneContext.GameState.CurrentRound
                        });
                    }
                }
                FinishRound();
            }
        }

        private void OnBombDisabled(Lock_BombDisabled e)
        {
            // Unlike OnBombExploded, this places no hole and does not check
            // m_WaitForBombsToExplode, so disabling the last bomb does not finish a round that is
            // waiting on bombs.
            if (m_ActiveBombs.Contains(e.Bomb))
            {
                m_ActiveBombs.Remove(e.Bomb);
            }
        }
        #endregion // Bombs

        public override void ResetPlayers()
        {
            // Clear Bombs
            for (int i = 0; i < m_ActiveBombs.Count; i++)
            {
                // Bombs are disabled and the list cleared, then the holes are returned, and only
                // after that does base.ResetPlayers run.
                m_ActiveBombs[i].Disable();
            }
            m_ActiveBombs.Clear();

            // Clear Bomb Holes
            for (int i = 0; i < m_BombHoles.Count; i++)
            {
                LockSceneContext.PoolManager.ReturnObject(m_BombHoles[i]);
            }
            m_BombHoles.Clear();

            base.ResetPlayers();
        }

        private IEnumerator CheckForDeadPlayers()
        {
            // Waiting briefly lets kills that happen at about the same moment be counted together
            // before the alive players are counted.
            yield return new WaitForSeconds(0.05f);
            List<int> alivePlayers = this.AlivePlayers.Select(p => p.PlayerID).ToList();
            if (alivePlayers.Count == 1)
            {
                // Trigger an event that the round is about to end
                KNEvents.Instance.Raise(new Lock_RoundFinalizingStarted());

                // With no bombs left to change the outcome, the survivor scores and the round ends
                // immediately.
                if (m_ActiveBombs.Count == 0)
                {
                    // Points
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                    {
                        PlayerIndex = alivePlayers[0],
                        Addition = LockRules.Instance.PointsForSurviving,
                        RoundNumber = LockSceneContext.GameState.CurrentRound
                    });
                    FinishRound();
                }
                else
                {
                    // Bombs may still kill the survivor, so scoring is deferred to OnBombExploded
                    // or to the countdown.
                    m_WaitForBombsToExplode = true;

                    // Countdown
                    if (!m_CountdownActive && LockRules.Instance.CountdownWhenOnePlayerLeftAlive)
                    {
                        m_CountdownSecondsLeft = LockRules.Instance.FinalCountdownDuration;
                        m_CountdownStartTimeStamp = Time.time;
                        m_CountdownUI.ShowCountdownWithSeconds(m_CountdownSecondsLeft, CountdownUI.CountdownStyle.CLOCK, string.Empty, true, OnCountdownFinished);
                        m_CountdownActive = true;
                    }
                }
            }
            else if (alivePlayers.Count == 0)
            {
                for (int i = 0; i < m_ActiveBombs.Count; i++)
                {
                    m_ActiveBombs[i].Explode();
                }
                FinishRound();
            }
        }

        /// <summary>
        /// Called by the countdown UI when time runs out. Every alive player scores and has their
        /// carried bombs defused, then the bombs on the ground are defused, before the round
        /// finishes.
        /// </summary>
        private void OnCountdownFinished()
        {
            // Gain points
            for (int i = 0; i < AlivePlayers.Count; i++)
            {
                KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent()
                {
                    PlayerIndex = AlivePlayers[i].PlayerID,
                    Addition = LockRules.Instance.PointsForSurviving,
                    RoundNumber = LockSceneContext.GameState.CurrentRound
                });
                // Players that are not LockPlayer still score here but skip the defuse.
                LockPlayer lockPlayer = AlivePlayers[i] as LockPlayer;
                if (lockPlayer != null)
                {
                    lockPlayer.DefuseCarriedBombs();
                }
            }

            // Defuse any bombs still active on the ground
            for (int i = 0; i < m_ActiveBombs.Count; i++)
            {
                m_ActiveBombs[i].Defuse();
            }
            FinishRound();
        }

        /// <summary>
        /// This is the shared exit for the round-ending paths. The countdown callback is removed
        /// before StopCountdown, and both flags are reset so the next round starts with no
        /// countdown or wait pending.
        /// </summary>
        private void FinishRound()
        {
            if (m_CountdownUI != null)
            {
                m_CountdownUI.RemoveCountdownFinishedCallback(OnCountdownFinished);
                m_CountdownUI.StopCountdown();
            }
            m_CountdownActive = false;
            m_WaitForBombsToExplode = false;
            LockSceneContext.GameState.FinishCurrentRound();
        }

        /// <summary>
        /// Stops the pending check, the countdown and the ground bombs without calling FinishRound,
        /// so the current round is not finished from here.
        /// </summary>
        public void EndGame()
        {
            if (m_CheckForDeadPlayersCR != null)
            {
                StopCoroutine(m_CheckForDeadPlayersCR);
            }

            if (m_CountdownActive && m_CountdownUI != null)
            {
                m_CountdownUI.StopCountdown();
            }

            // Defuse any bombs still active on the ground
            for (int i = 0; i < m_ActiveBombs.Count; i++)
            {
                m_ActiveBombs[i].Defuse();
            }

            m_CountdownActive = false;
            m_WaitForBombsToExplode = false;
        }

        public List<LockBomb> GetActiveBombs()
        {
            // Returns the live list rather than a copy, so a caller that changes it changes this
            // manager's tracking.
            return m_ActiveBombs;
        }

        #endregion // Methods

        public void MovePlayersToStartPosition()
        {
            // Respawns each player by Guid through SpawnPlayerToPosition.
            Players.ForEach(p => SpawnPlayerToPosition(p.Guid));
        }
    }
}
