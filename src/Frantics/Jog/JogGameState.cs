/*
 * Runs the Jog minigame's round loop: each round activates a level, resets players, plays a fox
 * intro and countdown, then races until the finish-line or all-players-dead event ends it.
 * OnStartLevel enters INTRO_TO_GAME. OnEnterIntroToRound builds the round and sets m_RoundIsReady,
 * which FoxIntroCR waits on before switching to ROUND. The two end events record
 * m_CurrentRoundResult and start EndSequenceCR, which scores finishers and raises
 * GameplayRoundEndEvent, or PracticeRoundEndEvent during practice. OnRoundReset then loops back to
 * INTRO_TO_ROUND or, after the last round, raises the overall result.
 */
using DG.Tweening;
using LansaRex.Trophies;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Frantics.Core;
using Frantics.TheFox;
using UnityEngine.Networking;
using static AudioList;
using GalvoNor;
using Frantics.UI;
using Frantics.PlayerComponents;

namespace Frantics.Jog
{
    public class JogGameState : GameStateBase, IJogSceneContextInjector
    {
        //Manually added references
        public JogSceneContext JogSceneContext { get; set; }

        /// <summary>
        /// False while OnEnterIntroToRound is still setting up the round; FoxIntroCR polls it every
        /// 0.1 s and only starts the fox intro once it is true.
        /// </summary>
        private bool m_RoundIsReady = false;

        public enum RoundResultStates
        {
            NONE = 0,
            PLAYERS_DIED,
            FINISH_LINE_REACHED,
        }

        [SerializeField]
        [Header("GamePlay")] private float m_RoundResultDuration = 5f;
        [SerializeField]
        private float m_CountdownDelay = 3f;
        private float m_RoundResetDelay = 2f;
        private bool b_CountdownStarted = false;
        private bool m_SabotagePicked = false;

        private float timeToSwipe = 0.1f;

        private float m_StateTimer = 0f;

        [SerializeField]
        private Transform m_FoxPositionEven;
        [SerializeField]
        private Transform m_FoxPositionUneven;

        private DistanceIndicator m_DistanceIndicator;

        /// <summary>
        /// Set by OnAllPlayersDead or OnFinishReached before EndSequenceCR starts, which reads it
        /// to pick its branch; OnRoundReset puts it back to NONE.
        /// </summary>
        private RoundResultStates m_CurrentRoundResult = RoundResultStates.NONE;
        public RoundResultStates CurrentRoundResult
        {
            get { return m_CurrentRoundResult; }
        }

        /// <summary>
        /// RoundEndedEvent is raised near the end of EndSequenceCR, whatever the result;
        /// ResetGameEvent is raised from OnRoundReset.
        /// </summary>
        public class RoundEndedEvent : KNBaseEvent { }
        public class ResetGameEvent : KNBaseEvent { }

        protected override void Awake()
        {
            base.Awake();

            // Manually inject.
            this.Inject(gameObject);

            // Gives every lane its list index as its ID before any lane reports a ground-row
            // change.
            this.JogSceneContext.LaneManager.InitializeLanes();

            // These listeners are added here and removed in OnDestroy.
            KNEvents.Instance.AddListener<JogFinishLine.FinishReached>(OnFinishReached);
            KNEvents.Instance.AddListener<JogPlayer.PlayerDied>(OnPlayerDied);
            KNEvents.Instance.AddListener<JogPlayerManager.AllPlayersDead>(OnAllPlayersDead);

            m_UsingNewPracticeFlow = true;
        }

        public override bool CanShowSabotage()
        {
            // Requires a current round: with none, FinishLinePosition is null and reading Value
            // throws. Example: finish z 200 and movement frame z 150 give a distance of 50, and
            // sabotage is allowed only if 50 exceeds MinimumDistanceFromFinish.
            float playerLoc = this.JogSceneContext.ObstacleManagerStatic.FinishLinePosition.Value.z;
            float distance = playerLoc - this.JogSceneContext.PlayerMovementFrame.cachedTransform.position.z;
            if(distance > JogRules.Instance.MinimumDistanceFromFinish)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            InitDistanceIndicator();
            ChangeState(EGenericGameStates.INTRO_TO_GAME);

            SceneContext.Fox.FoxDramaController.SetAdditiveStates(Frantics.TheFox.FoxState.HoldingGun);

            if (SceneContext.Config.IsTutorial)
            {
                // In tutorial mode the fixed tutorial level is activated in place of a random one.
                this.JogSceneContext.ObstacleManagerStatic.CreateTutorialLevel();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<JogFinishLine.FinishReached>(OnFinishReached);
            KNEvents.Instance.RemoveListener<JogPlayer.PlayerDied>(OnPlayerDied);
            KNEvents.Instance.RemoveListener<JogPlayerManager.AllPlayersDead>(OnAllPlayersDead);
            // Slow motion is stopped so it does not outlast this scene.
            TimeManager.Instance.StopSlowMo();
        }

        private void InitDistanceIndicator()
        {
            m_DistanceIndicator = m_UIServer.DistanceIndicator;
            m_DistanceIndicator.SetIndicatorStyle(DistanceIndicator.IndicatorStyle.RIGHT_START_BOTTOM);
            // The indicator starts hidden, and it is hidden again when the round result is shown.
            m_DistanceIndicator.gameObject.SetActive(false);
            m_DistanceIndicator.SetIconImages(((JogServerSpecificAssets)SceneContext.ServerSpecificAssets).TopImage, ((JogServerSpecificAssets)SceneContext.ServerSpecificAssets).BottomImage, null, null);
        }

        private void CreateLevelForRound(int round)
        {
            this.JogSceneContext.ObstacleManagerStatic.CreateLevelElements(round);
        }

        private void FadeOut()
        {
            ((JogCameraController)m_CameraController).TriggerFadeModule();
        }

        #region Pure State update methods

        /**
         * Explicit for when race simulation is enabled.
         */
        private void FakeSwipe()
        {
            // Called each round frame only when Debug_SimulatePlayers is on. With no players there
            // is nobody to swipe for.
            if (m_PlayerManager.Players.Count <= 0)
            {
                return;
            }
            // Counts down in real frame time; once below zero it is reset to a random fraction of
            // Debug_SimulatePlayersSwipeDelay, so the swipe bursts are spaced at irregular
            // intervals.
            timeToSwipe -= Time.deltaTime;
            if (timeToSwipe < 0)
            {
                timeToSwipe = JogRules.Instance.Debug_SimulatePlayersSwipeDelay * UnityEngine.Random.value;
                // The integer Random.Range excludes its upper bound, so with 4 players one to
                // three swipes are sent. With one player both bounds are 1 and exactly one is
                // sent.
                int countForLoop = UnityEngine.Random.Range(1, m_PlayerManager.Players.Count);
                for (int i = 0; i < countForLoop; ++i)
                {
                    int rand = UnityEngine.Random.Range(0, m_PlayerManager.Players.Count);
                    JogPlayer player = (JogPlayer)m_PlayerManager.GetPlayerFromIndex(rand);
                    Vector2 direction = Vector2.up;
                    // Each test draws a fresh random value, so the chances are left 25%, right
                    // 37.5%, down about 28% and up about 9%.
                    if (UnityEngine.Random.value < 0.25f)
                    {
                        direction = Vector2.left;
                    }
                    else if (UnityEngine.Random.value < 0.5f)
                    {
                        direction = Vector2.right;
                    }
                    else if (UnityEngine.Random.value < 0.75f)
                    {
                        direction = Vector2.down;
                    }

                    // Raised as a local event carrying the player's Guid, so it reaches the same
                    // handlers a real client swipe would.
                    KNEvents.Instance.Raise(new JogSwipeMessageMessageEvent() { PlayerGuid = player.Guid, sender = gameObject, Message = new global::SwipeMessage() { Swipe = direction } });
                }
            }
        }

        #endregion

        #region OnEnter Coroutine methods

        protected override IEnumerator OnEnterPractice(FSMState fromState)
        {
            // The base practice entry finishes first. The camera, swipe controls and forward
            // movement then start just as they do in OnEnterRound.
            yield return base.OnEnterPractice(fromState);
            ((JogCameraController)m_CameraController).SetGameCamera();
            m_PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.ACTION_SWIPE);
            this.JogSceneContext.PlayerMovementFrame.Move(true);
            m_PlayerManager.ChangeAllPlayerState(JogPlayer.EPlayerState.FREE_MOVING);
        }

        protected override void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
        {
            ((JogPlayerManager)m_PlayerManager).EnableInvicibility(false);
            // Invincibility is turned off before the base class handles the end of practice.
            base.OnPracticeRoundFinishedEvent(e);
        }

        protected override IEnumerator LoadStartGameLevel()
        {
            // The tutorial component is enabled only in TUTORIAL mode. FoxIntroCR disables it
            // again when the intro begins.
            if (this.JogSceneContext.Config.Mode == EGameMode.TUTORIAL)
            {
                this.JogSceneContext.Tutorial.enabled = true;
            } else
            {
                this.JogSceneContext.Tutorial.enabled = false;
            }

            yield return null;
        }

        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {

            m_RoundIsReady = false;

            this.JogSceneContext.ServerUI.ScoreTableVisible = false;
            SceneContext.Fox.FoxDramaController.TriggerMainLayer("Breathe");
            SceneContext.Fox.FoxDramaController.GetComponent<Frantics.TheFox.FoxItemsAttacher>().Reset();
            // Activates the level for CurrentRound. Stopping the movement frame and putting it
            // back at the origin means each round starts from z 0, and the distance indicator is
            // reset to match.
            CreateLevelForRound(CurrentRound);
            this.JogSceneContext.PlayerMovementFrame.Move(false);
            this.JogSceneContext.PlayerMovementFrame.transform.position = Vector3.zero;
            ((JogPlayerManager)SceneContext.PlayerManager).ResetPlayers();
            m_DistanceIndicator.SetIndicatorPosition(0f);
            List<ServerPlayer> players = ((JogPlayerManager)SceneContext.PlayerManager).Players;
            for (int i = 0; i < players.Count; i++)
            {
                JogPlayer jogPlayer = (JogPlayer)players[i];
                jogPlayer.ShowLives(false);
                jogPlayer.ShowLivesOnAvatarWidget = true;
                jogPlayer.DoStartPose();
            }

            ((JogCameraController)this.JogSceneContext.CameraController).SetStartCamera();
            m_PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.LOOK_AT_TV);

            // Only the first round of a tutorial fades in and plays the how-to-win animation, and
            // the round is marked ready only after it has finished.
            if (SceneContext.Config.IsTutorial && CurrentRound == 0)
            {
                yield return this.JogSceneContext.ServerUI.FadeIn(0.6f).WaitForCompletion();
                yield return this.JogSceneContext.Tutorial.PlayHowToWinTutorialAnimation();
            }

            m_RoundIsReady = true;

            // The base intro runs after the round is marked ready, so FoxIntroCR never waits on a
            // half-built round.
            yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
        }

        /// <summary>
        /// Since we do the fox intro animation and delay the "go" event, we needed to implement our own OnRoundIntroFinished
        /// method to trigger the fox cutaway at the appropriate time. Since we can't copy/paste base method code into the 
        /// actual derived function body, we instead spin our own coroutine that will wait until we are officially ready
        /// for the intro sequence to end and begin the fox roll along the floor anim.
        /// </summary>
        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            StartCoroutine(FoxIntroCR());
        }

        IEnumerator FoxIntroCR()
        {
            this.JogSceneContext.Tutorial.enabled = false;
            FoxDramaController introFox = SceneContext.Fox.FoxDramaController;

            // Polls at 0.1 s rather than every frame until OnEnterIntroToRound has finished.
            while (!m_RoundIsReady)
            {
                yield return new WaitForSeconds(0.1f);
            }

            JogCameraController cameraController = (JogCameraController)this.JogSceneContext.CameraController;

            // Look at the fox and start cameraeffectscontroller's focuspoint with our target as the fox. Since 
            // our FocusOnTarget call now accepts a duration parameter, we can do calls like this with a custom
            // duration to fire and forget, making it so you need to call FocusOnTarget on the base CameraEffectsController
            // again to cancel the focus once you're done.
            cameraController.LookAtFox(true);
            // A duration of -1 keeps the focus on the fox until FocusOnTarget is called again.
            this.JogSceneContext.CameraEffectsController.FocusOnTarget(introFox.cachedTransform, -1f);

            string clip = "FoxIntroRound1";
            // CurrentRound 2 plays FoxIntroRound2 and 3 plays FoxIntroRound3; every other value
            // keeps FoxIntroRound1.
            switch (CurrentRound)
            {
                case 1: break;
                case 2: clip = "FoxIntroRound2"; break;
                case 3: clip = "FoxIntroRound3"; break;

                default: break;
            }

            // With FastPlay the clip plays with a random exclamation sound; otherwise it plays
            // without one.
            if (ServerPrefs.Instance.FastPlay)
            {
                yield return StartCoroutine(introFox.PlayFoxClip(clip, introFox.GetRandomExclamation()));
            }
            else
            {
                yield return StartCoroutine(introFox.PlayFoxClip(clip, AudioList.Sounds.NONE));
            }


            List<ServerPlayer> players = ((JogPlayerManager)SceneContext.PlayerManager).Players;
            for (int i = 0; i < players.Count; i++)
            {
                JogPlayer jogPlayer = (JogPlayer)players[i];
                // Players turn around only after the intro clip ends, and then the camera leaves
                // the fox.
                jogPlayer.DoTurnAround();
            }

            cameraController.LookAtFox(false);
            m_PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.LOOK_AT_TV);
    
            yield return StartCoroutine(introFox.PlayFoxClip("FoxIntroShoot", AudioList.Sounds.NONE));

            Frantics.UI.CountdownUI countdownUI = this.JogSceneContext.ServerUI.GetCountdown();
            countdownUI.ShowCountdownWithSeconds(1f, CountdownUI.CountdownStyle.GO);

            // The shot fires 0.15 s before IntroCountdownWait has passed; a wait of 1.0 s, for
            // example, gives 0.85 s.
            yield return new WaitForSeconds(JogRules.Instance.IntroCountdownWait - 0.15f);

            ConfettiGun confettiGun = introFox.GetComponentInChildren<ConfettiGun>();
            // A fox without a ConfettiGun child skips the shot animation and goes straight on.
            if(confettiGun != null)
            {
                introFox.TriggerMainLayer("Fast Shot");
                confettiGun.Shoot();
            }

            this.JogSceneContext.ServerUI.ScoreTableVisible = true;

            for (int i = 0; i < players.Count; i++)
            {
                JogPlayer jogPlayer = (JogPlayer)players[i];
                jogPlayer.ShowLivesOnAvatarWidget = true;
            }


            // Starting ROUND leads into OnEnterRound, which starts the run.
            ChangeState(EGenericGameStates.ROUND);
        }

        protected override void OnRoundReset()
        {
            base.OnRoundReset();

            KNEvents.Instance.Raise(new ResetGameEvent());

            // After the last round the overall winners come from ScoringManager over all players'
            // data. Otherwise play returns to the next round's intro.
            if (IsLastRound)
            {
                KNEvents.Instance.Raise(new GameplayResultEvent()
                {
                    PlayerWinnersIndex = ScoringManager.Instance.GetWinningPlayerIndexes(SceneContext.PlayerManager.GetPlayerDataList()).ToArray()
                });
            }
            else
            {
                ChangeState(EGenericGameStates.INTRO_TO_ROUND);
            }

            // Cleared only after the state change has been requested.
            m_CurrentRoundResult = RoundResultStates.NONE;

          
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);
            D.GameLog("OnEnterGame - fromState: " + (fromState == null ? "NULL" : fromState.name));

            m_PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.ACTION_SWIPE);

            ((JogCameraController)m_CameraController).SetGameCamera();
            this.JogSceneContext.PlayerMovementFrame.Move(true);
            m_PlayerManager.ChangeAllPlayerState(JogPlayer.EPlayerState.FREE_MOVING);

            // Lives are shown one second after movement begins.
            yield return new WaitForSeconds(1f);

            List<ServerPlayer> players = ((JogPlayerManager)SceneContext.PlayerManager).Players; 
            for (int i = 0; i < players.Count; i++)
            {
                JogPlayer jogPlayer = (JogPlayer)players[i];
                jogPlayer.ShowLives(true, JogRules.Instance.LivesDisplayTime);
            }
        }

        protected override void OnRoundUpdate()
        {
            base.OnRoundUpdate();
            if (JogRules.Instance.Debug_SimulatePlayers)
            {
                FakeSwipe();
            }
        }

        protected override IEnumerator OnEnterResultRound(FSMState fromState)
        {
            D.GameLog("OnEnterResultRound - fromState: " + (fromState == null ? "NULL" : fromState.name));
            
            m_DistanceIndicator.gameObject.SetActive(false);

            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        #endregion

        #region Event Callbacks

        private void OnPlayerDied(JogPlayer.PlayerDied e)
        {
            // Every player death subscribes OnSabotagePicked to the sabotage choice message.
            KNEvents.Instance.AddListener<SabotagePlayerChoiceMessageEvent>(OnSabotagePicked);
        }

        private void OnSabotagePicked(SabotagePlayerChoiceMessageEvent e)
        {
            // Only the first pick sets the flag and unsubscribes; while the flag stays true, later
            // picks change nothing.
            if (!m_SabotagePicked)
            {
                m_SabotagePicked = true;
                KNEvents.Instance.RemoveListener<SabotagePlayerChoiceMessageEvent>(OnSabotagePicked);
            }
        }

        private void OnAllPlayersDead(JogPlayerManager.AllPlayersDead e)
        {
            D.GameLog("All players dead...");
            // The result is recorded before EndSequenceCR starts, because the coroutine reads it
            // at once to choose its branch.
            m_CurrentRoundResult = RoundResultStates.PLAYERS_DIED;

            m_PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.LOSE_ROUND);
            StartCoroutine(EndSequenceCR());
        }

        private void OnFinishReached(JogFinishLine.FinishReached e)
        {
            D.GameLog("Finish reached");
            m_CurrentRoundResult = RoundResultStates.FINISH_LINE_REACHED;
            AudioHelper.PlayAudio(Sounds.JOG_FINISHLINE);

            // Shares EndSequenceCR with the all-dead path; m_CurrentRoundResult decides which
            // branch runs.
            StartCoroutine(EndSequenceCR());
        }

        #endregion

        IEnumerator EndSequenceCR()
        {
            // Stays empty unless the finish line was reached during ROUND, so a round where
            // everyone died reports no winners.
            List<int> roundWinners = new List<int>();

            if (m_CurrentRoundResult == RoundResultStates.FINISH_LINE_REACHED)
            {
                this.JogSceneContext.PlayerMovementFrame.SlowdownToAStop(JogRules.Instance.TimeToStopAtFinishline);

                // Lives are scored only in a real round. In practice, players just strike the end
                // pose.
                if (CurrentState == GameStateBase.EGenericGameStates.ROUND)
                {
                    List<string> remainingPlayerGUIDs = ((JogPlayerManager)this.SceneContext.PlayerManager).RemainingPlayers;
                    // Starting at -1 lets a player with 0 lives still become the leader.
                    int mostLivesLeft = -1;

                    for (int i = 0; i < remainingPlayerGUIDs.Count; ++i)
                    {
                        JogPlayer remainingPlayer = (JogPlayer)m_PlayerManager.GetPlayerFromGuid(remainingPlayerGUIDs[i]);
                        int playerPoints = remainingPlayer.GetLives();

                        // Keeps every player tied for the most lives. Lives 2, 3, 3 give [p1],
                        // then [p2], then [p2, p3].
                        if (playerPoints > mostLivesLeft)
                        {
                            roundWinners.Clear();
                            mostLivesLeft = playerPoints;
                        }

                        if (playerPoints >= mostLivesLeft)
                        {
                            roundWinners.Add(remainingPlayer.PlayerID);
                        }

                        remainingPlayer.ShowLives(true, JogRules.Instance.LivesDisplayTime);
                        remainingPlayer.DoEndPose();
                        
                        // The trophy needs a human-controlled player who ends the race in the
                        // OnPlayer stack state.
                        if(remainingPlayer.CurrentStackState == JogPlayer.StackState.OnPlayer && !remainingPlayer.PlayerData.IsControlledByAI)
                        {
                            TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.IT_WAS_CRACKERS);
                        }

                        // Every remaining player, winner or not, gains points equal to their lives
                        // left.
                        KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent() { PlayerIndex = remainingPlayer.PlayerID, Addition = playerPoints, OverridePoints = false, RoundNumber = CurrentRound });
                    }
                }
                else
                {
                    m_PlayerManager.ForEach<JogPlayer>((p) =>
                    {
                        p.DoEndPose();
                    });
                }

                m_PlayerManager.UpdateAllClientStatesUI(Frantics.UIClient.UIClientStates.LOOK_AT_TV);
                yield return new WaitForSeconds(JogRules.Instance.WaitAtFinishlineUntilEndOfRound);
            }
            else
            {
                // On death the frame stops over TimeToStopAtDeath and no points are awarded.
                this.JogSceneContext.PlayerMovementFrame.SlowdownToAStop(JogRules.Instance.TimeToStopAtDeath);
                yield return new WaitForSeconds(JogRules.Instance.WaitAtAllDied);
            }

            KNEvents.Instance.Raise(new RoundEndedEvent());
            // The state is read after the wait. A round-end event is raised only from ROUND or
            // PRACTICE, and only ROUND carries winners.
            if (CurrentState == GameStateBase.EGenericGameStates.ROUND)
            {
                KNEvents.Instance.Raise(new GameplayRoundEndEvent()
                {
                    PlayerWinnersIndex = roundWinners.ToArray(),
                    RoundNumber = CurrentRound
                });
            }
            else if (CurrentState == GameStateBase.EGenericGameStates.PRACTICE)
            {
                KNEvents.Instance.Raise(new PracticeRoundEndEvent());
            }
        }
    }
}
