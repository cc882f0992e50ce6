/*
 * Runs the Bouncy level's round flow on top of GameStateBase's state machine. Level start moves to
 * INTRO_TO_GAME, a round reset moves to INTRO_TO_ROUND, and a finished round intro moves to ROUND.
 * Entering ROUND starts the ball spawners and, except in the first two tutorial rounds, the
 * dynamite manager. Each update then asks the player manager whether the round has ended, scores
 * the winners, tears down round objects and finishes the round. If the game timer expires instead,
 * free-moving players score. A 30-second survival timer unlocks a trophy, and the spikes are
 * hidden with puff effects when a round ends.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Frantics.Boosts;
using Frantics.Core;
using Frantics.Particles;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using LansaRex.Trophies;
using GalvoNor;

namespace Frantics.Bouncy
{
	public class BouncyGameState : GameStateBase, IBouncySceneContextInjector

    { 
        public BouncySceneContext BouncySceneContext { get; set; }
        public bool IsSpikesDeadly {get; set;}

        /// <summary>
        /// Write-only. Any assignment also restarts the survival timer, so time counted before the
        /// change is discarded.
        /// </summary>
        public bool CanUnlockTrophy
            {
            set
            {
                m_PlayerAliveCheckTime = 0;
                m_CanUnlockTrophy = value;
            }
    }
    private bool m_CanUnlockTrophy = true;
        /// <summary>
        /// Seconds of round play accumulated towards the trophy. It is set to float.MinValue after
        /// unlocking, so adding frame times can never push it past 30 again.
        /// </summary>
        private float m_PlayerAliveCheckTime = 0;

        /// <summary>
        /// Reactivated on every round reset and deactivated by HideSpikes.
        /// </summary>
        [SerializeField] private GameObject m_SpikesHolder = null;
        [SerializeField] private Transform[] m_SpikePoofPoints = null;

        protected override void Awake()
        {
            base.Awake();

            IBouncySceneContextInjectorExtensions.Inject(this, gameObject);

            m_UsingNewPracticeFlow = true;
        }
		
		protected override void OnStartLevel()
		{
			base.OnStartLevel();

            // Tutorial levels start with the safety layout enabled. OnEnterIntroToRound switches
            // it off after the first how-to-win animation.
            if(SceneContext.Config.IsTutorial)
            {
                BouncySceneContext.StageManager.EnableTutorialElements(true);
            }

            IsSpikesDeadly = true;

			// FastPlay skips the fox: the fox is deactivated and the gameplay camera is set
			// straight away.
			if (ServerPrefs.Instance.FastPlay)
			{
				SceneContext.Fox.gameObject.SetActive(false);
				((BouncyCameraController)BouncySceneContext.CameraController).SetGamePlayCamera(0);
			}

            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }

        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            // Enable all elements for the first round of tutorial
            if (SceneContext.Config.IsTutorial && CurrentRound == 0) {
                yield return BouncySceneContext.Tutorial.PlayHowToWinTutorialAnimation();
                BouncySceneContext.StageManager.EnableTutorialElements(false, true);
            }

            yield return base.OnEnterIntroToRound(fromState);
        }

		
        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            ChangeState(EGenericGameStates.ROUND);
        }

        protected override void OnRoundReset()
        {
			base.OnRoundReset();

            // HideSpikes turned the spikes off at the previous round's end, so they are restored
            // here.
            m_SpikesHolder.SetActive(true);

            m_PlayerManager.ResetPlayers();
            m_PlayerManager.ChangeAllPlayerState(BouncyPlayer.EPlayerState.IDLE);
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.INTRO);

            BouncySceneContext.StageManager.Reset();

            BouncySceneContext.DangerManager.ClearDangers();

            ((BouncyCameraController)BouncySceneContext.CameraController).SetGamePlayCamera(0.5f);
			
            // The INTRO_TO_ROUND intro ends in OnRoundIntroFinished, which moves on to ROUND.
            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
		}
		
		protected override void OnGameTimerFinished()
        {
            D.GameLog("OnGameTimerFinished", null);
            
            HideSpikes();            

			foreach(BouncyPlayer player in m_PlayerManager.Players)
			{
				// Players still free-moving when time runs out gain 1 point and all others 0. An
				// event is raised for every player, including those with 0.
				int randomAddition = player.IsInFreeMovingState ? 1 : 0;

                KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
                {
                    PlayerIndex = player.PlayerID,
                    Addition = randomAddition,
                    RoundNumber = SceneContext.GameState.CurrentRound
                });
            }

            // Round objects are torn down before the base class handles the timer end.
            RoundEnded();           

            base.OnGameTimerFinished();
        }

        /// <summary>
        /// Shared teardown for both round endings, timer expiry and winner detection. It stops
        /// dynamite spawning, clears dangers, stops the win countdown if one exists and strips
        /// every player's boosts.
        /// </summary>
        private void RoundEnded()
        {
            m_PlayerManager.HidePlayersSabotage();

            BouncySceneContext.DynamiteManager.EndRound();

            BouncySceneContext.DangerManager.ClearDangers();

            // Unity null check, because the countdown UI may be absent or destroyed.
            if (((BouncyPlayerManager)BouncySceneContext.PlayerManager).WinCountdownUI)
            {
                ((BouncyPlayerManager)BouncySceneContext.PlayerManager).WinCountdownUI.StopCountdown();
            }
            
            foreach(BouncyPlayer player in m_PlayerManager.Players)
            {
                player.RemoveAllBoosts(true);
            }
        }
 
        /// <summary>
        /// Repeats the player, stage, danger and camera reset from OnRoundReset, but leaves the
        /// spikes and the state change to the base handler.
        /// </summary>
        protected override void OnPracticeRoundFinishedEvent(PracticeRoundEndEvent e)
        {
   			m_PlayerManager.ResetPlayers();
            m_PlayerManager.ChangeAllPlayerState(BouncyPlayer.EPlayerState.IDLE);
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.INTRO);

            BouncySceneContext.StageManager.Reset();

            BouncySceneContext.DangerManager.ClearDangers();

            ((BouncyCameraController)BouncySceneContext.CameraController).SetGamePlayCamera(0.5f);

            base.OnPracticeRoundFinishedEvent(e);
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);

            D.GameLog("OnGameEnter - fromState: " + (fromState != null ? fromState.name.ToString() : "NULL") + ", CurrentRound: " + CurrentRound, null);

            BouncySceneContext.StageManager.StartRound();

            // Dynamite is started outside tutorials, and in a tutorial only once CurrentRound
            // exceeds 1. Rounds 0 and 1 of a tutorial therefore have no dynamite.
            if (!BouncySceneContext.Config.IsTutorial || (BouncySceneContext.Config.IsTutorial && CurrentRound > 1))
            {
                BouncySceneContext.DynamiteManager.StartRound();
            }

            m_PlayerManager.ChangeAllPlayerState(BouncyPlayer.EPlayerState.FREE_MOVING);
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.ACTION_BUTTON);

            // Each round gives the trophy a fresh 30 seconds, even if an earlier round had already
            // unlocked it and disabled further checks.
            m_PlayerAliveCheckTime = 0;

            m_CanUnlockTrophy = true;

            yield return null;
        }

        protected override void OnRoundUpdate()
        {
            base.OnRoundUpdate();

            // Once time is out, no bounds check, trophy timing or winner scoring happens here. The
            // timer path scores instead, so points are not raised twice.
            if (GameTimeLeft <= 0)
            {
                return;
            }

            // Besides returning whether the round is over, this call updates RoundWinners, which
            // is read below.
            bool roundEnded = ((BouncyPlayerManager)m_PlayerManager).CheckActivePlayersWithinBounds();

            if (m_CanUnlockTrophy && !SceneContext.Config.IsTutorial)
            {
                m_PlayerAliveCheckTime += Time.deltaTime;
                // The timer advances by frame time. For example, at 60 frames per second it passes
                // 30 after about 1800 frames. The unlock requires at least one human player; with
                // only AI players the timer keeps running and this check repeats every frame.
                if (m_PlayerAliveCheckTime > 30.0f)
                {
                    if (m_PlayerManager.Players.Any(p => !p.PlayerData.IsControlledByAI))
                    {
                        TrophyManager.Instance.UnlockFranticsTrophy(
                                                    TrophiesType.TwistingTerror);
                                                
                        m_CanUnlockTrophy = false;
                        m_PlayerAliveCheckTime = float.MinValue;
                    }
                }
            }

            if (roundEnded)
            {
                D.GameLog("OnGameUpdate roundEnded! - roundWinners: " + string.Join(", ", ((BouncyPlayerManager)BouncySceneContext.PlayerManager).RoundWinners.Select(x => x.ToString()).ToArray()), null);

                List<int> roundWinners = ((BouncyPlayerManager)BouncySceneContext.PlayerManager).RoundWinners;

                foreach(ServerPlayer player in m_PlayerManager.Players)
                {
                    // Each listed winner gains 1 point and every other player 0.
                    int randomAddition = roundWinners.Contains(player.PlayerID) ? 1 : 0;

                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent
                        {
                            PlayerIndex = player.PlayerID,
		                    Addition = randomAddition,
                            RoundNumber = SceneContext.GameState.CurrentRound
                        });
                }
                        
                RoundEnded();

                // Teardown runs before FinishCurrentRound, so spawning and dangers are already
                // stopped when the state machine moves on.
                FinishCurrentRound();
            }
        }
        /// <summary>
        /// The activeSelf check makes repeat calls do nothing. Both the timer end and result-round
        /// entry call this, and the puffs play only once.
        /// </summary>
        public void HideSpikes()
        {
            if(m_SpikesHolder.activeSelf)
            {
                m_SpikesHolder.SetActive(false);

                for (int i = 0; i < m_SpikePoofPoints.Length; i++)
                {
                    // This local shadows the component's own transform property inside the loop.
                    var transform = m_SpikePoofPoints[i];
                    ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF_LARGE,
                        transform.position, Vector3.up, 3f, false);
                }
            }
        }
        protected override IEnumerator OnEnterResultRound(FSMState fromState)
        {
            BouncySceneContext.DangerManager.ClearDangers();

            HideSpikes();
            
            ((BouncyCameraController)BouncySceneContext.CameraController).SetRoundResultCamera();

            // The base result coroutine is run as a nested coroutine and awaited.
            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        protected override IEnumerator OnEnterResultGame(FSMState fromState)
        {
            BouncySceneContext.DangerManager.ClearDangers();

            yield return StartCoroutine(base.OnEnterResultGame(fromState));
        }
		
		public override IEnumerator FoxIntroGame()
		{
			// With FastPlay the camera is set and the coroutine ends without yielding. Otherwise
			// it waits for the fox swing intro to finish.
			if(ServerPrefs.Instance.FastPlay) 
			{
				((BouncyCameraController)BouncySceneContext.CameraController).SetGamePlayCamera(0);
			}
			else
			{
				yield return StartCoroutine(SceneContext.Fox.PlayFoxSwingIntro(0.4f, 0.4f));
			}
		}
	}
}
