/*
 * Server-side state machine for this game, layered on the generic states of GameStateBase.
 * Starting the level sets the bomb count to the player count minus a rule value and then enters
 * the intro. After the intro, plus the how-to-win animation in tutorials, MAIN_GAME shows the coin
 * counters and drops a bomb on the first player, using up one bomb. Each PassBombExplodedEvent
 * either loops through WAITING back into MAIN_GAME or, once no bombs remain, moves to
 * PASS_RESULTS. PASS_RESULTS scores the survivors, plays the fox reaction and the losers' falls,
 * and then hands off through RETURN_TO_WRAPPER to the generic GAME_RESULT state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;
using LansaRex;
using static ParticleList;
using Frantics.Core;
using Frantics.Particles;
using Frantics.PlayerComponents;
using UnityDBG;
using UnityEngine.SceneManagement;

namespace Frantics.Pass
{
    public class PassGameState : GameStateBase, IPassSceneContextInjector
    {
#region "Enumerators" 
        public enum EPassGameState : byte
        {
            /// <summary>
            /// The explicit 9 makes these values 9 to 12 in declaration order.
            /// </summary>
            WAITING = 9,
            MAIN_GAME,
            PASS_RESULTS,
            RETURN_TO_WRAPPER,
        }
#endregion

#region "Scenecontext" 
        public PassServerSceneContext PassSceneContext { get; set; }
#endregion

#region "Properties" 
        /// <summary>
        /// Becomes true once the final bomb is in play, because MAIN_GAME decrements the count
        /// before dropping a bomb.
        /// </summary>
        public bool IsLastBomb
        {
            get { return m_BombsLeft == 0; }
        }
#endregion

#region "Variables" 
        [SerializeField] private ParticleSystems m_ConfettiEffect = ParticleSystems.PRT_DIR_CONFETTISHOT_DOUBLESIZE;

        [SerializeField] private Vector3 m_ConfettiParticlesOffset = Vector3.forward;
        FranticsParticleSystem m_ConfettiParticles;
        /// <summary>
        /// This default is overwritten in OnStartLevel.
        /// </summary>
        int m_BombsLeft = 1;

        bool m_HasHitGround = false;
        bool m_PlayedTutorial = false;
#endregion

#region "MonoBehaviour" 
        protected override void Awake()
        {
            base.Awake();

            IPassSceneContextInjectorExtensions.Inject(this, gameObject);

            // Each state has only an enter coroutine and no per-frame update.
            CreateCoroutineState(EPassGameState.WAITING, null, OnEnterWaiting);
            CreateCoroutineState(EPassGameState.MAIN_GAME, null, OnEnterMainGame);
            CreateCoroutineState(EPassGameState.PASS_RESULTS, null, OnEnterPassResult);
            CreateCoroutineState(EPassGameState.RETURN_TO_WRAPPER, null, OnEnterReturnToWrapperDelay);
            
            KNEvents.Instance.AddListener<PassBombExplodedEvent>(OnBombExploded);
        }
#endregion

#region "GameStateBase Overrides" 
        protected override void OnStartLevel()
        {
            base.OnStartLevel();
            // Example: 4 players with PlayerBombDifference 1 gives 3 bombs, so there are 3
            // explosions before the results. A count of zero or below still lets MAIN_GAME drop
            // one bomb, and that first explosion goes straight to the results.
            m_BombsLeft = SceneContext.PlayerManager.PlayerCount - PassSceneContext.PassRules.PlayerBombDifference;
            ChangeState(EGenericGameStates.INTRO_TO_GAME);
        }

        protected override IEnumerator OnGameIntroFinished()
        {
            if (SceneContext.Config.IsTutorial)
            {
                yield return PassSceneContext.Tutorial.PlayHowToWinTutorialAnimation();
            }

            ChangeState(EPassGameState.MAIN_GAME);
            yield return null;
        }

        IEnumerator OnEnterWaiting(FSMState fromState)
        {
            // Waits one frame before entering MAIN_GAME again.
            yield return null;
            ChangeState(EPassGameState.MAIN_GAME);
        }

        protected override IEnumerator LoadStartGameLevel()
        {
            yield return new WaitForSeconds(1f);
            // After a fixed one-second wait, level start is held back until at least one player is
            // registered.
            while (m_PlayerManager.Players.Count < 1)
            {
                yield return null;
            }
        }

        IEnumerator OnEnterMainGame(FSMState fromState)
        {
            yield return new WaitForSeconds(PassSceneContext.PassRules.DelayStart);

            PassSceneContext.ServerUI.AnimateChangeWidgetsMode(AvatarWidgetMode.HIDDEN);

            foreach (PassPlayer player in PassSceneContext.PlayerManager.Players)
            {
                // Players already in LOSE keep their counters hidden. In a tutorial, every counter
                // is hidden.
                if (!Equals(player.CurrentState, PassPlayer.EPlayerState.LOSE))
                {
                    player.EnableCoinCounter(!PassSceneContext.Config.IsTutorial);
                }
            }

            // Decrementing before the drop means OnBombExploded sees only the bombs still to come.
            --m_BombsLeft;
            // Every bomb starts with FirstPlayer from the specific player manager.
            PassSceneContext.PassBomb.StartFalling(PassSceneContext.SpecificPlayerManager.FirstPlayer);
        }

        public void OnBombExploded(PassBombExplodedEvent e)
        {
            // Using <= rather than == means a count that started at zero or below still ends the
            // game after one explosion.
            if (m_BombsLeft <= 0)
            {
                ChangeState(EPassGameState.PASS_RESULTS);
            }
            else
            {
                ChangeState(EPassGameState.WAITING);
            }
        }

        IEnumerator OnEnterPassResult(FSMState fromState)
        {
            // The walk stays paused for the whole results sequence.
            FlowManager.Instance.SetWalkPaused(true);

            yield return new WaitForSeconds(PassSceneContext.PassRules.DelayBeforeCelebration);
            foreach (PassPlayer player in SceneContext.PlayerManager.Players)
            {
                player.EnableCoinCounter(false);
                // Anyone not in LOSE counts as a winner and gets one point for the current round,
                // a crown and confetti.
                if (!Equals(player.CurrentState, PassPlayer.EPlayerState.LOSE))
                {
                    KNEvents.Instance.Raise(new OnPlayerGainedPointsEvent() { Addition = 1, PlayerIndex = player.PlayerID, RoundNumber = CurrentRound });
                    CelebrateWinningPlayer(player);
                }
            }

            ScoringManager.Instance.ComputeResults(1);

            yield return new WaitForSeconds(PassSceneContext.PassRules.DelayAfterCelebration);

            ((PassCameraController)m_CameraController).SetFocusOnFox();

            yield return new WaitForSeconds(PassRules.Instance.FoxTransitionDuration);

            SceneContext.Fox.FoxAnimator.SetTrigger("CRASH_LookingUp");
            bool m_PlayedFox = false;

            int offsetIdx = 0;
            // With int arguments Range excludes the upper bound, so random is 0 or 1 and selects
            // one of the two fox reactions.
            int random = UnityEngine.Random.Range(0, 2);

            foreach (PassPlayer player in SceneContext.PlayerManager.Players)
            {
                // Losers fall one after another, one second apart, each placed further along x by
                // offsetIdx. The fox reacts once, after the first loser's one-second wait.
                if (Equals(player.CurrentState, PassPlayer.EPlayerState.LOSE))
                {
                    player.StartSplatFall(offsetIdx);
                    offsetIdx++;
                    yield return new WaitForSeconds(1f);

                    if (!m_PlayedFox)
                    {
                        m_PlayedFox = true;
                        string animationToPlay = (random == 0) ? "CRASH_ReactionA" : "CRASH_ReactionB";
                        SceneContext.Fox.FoxAnimator.SetTrigger(animationToPlay);
                    }
                }
            }

            yield return new WaitForSeconds(PassSceneContext.PassRules.DelayFoxTalk);
            // FastPlay skips the outro clip.
            if (!ServerPrefs.Instance.FastPlay)
            {
                yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("PassOutro",AudioList.Sounds.NONE));
            }

            ChangeState(EPassGameState.RETURN_TO_WRAPPER);
        }

        void CelebrateWinningPlayer(ServerPlayer player)
        {
            player.AvatarView.GiveCrowns(1, true);
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_WINNER_FANFARE);

            // Only the latest winner's confetti handle is kept, and that handle is the one
            // RETURN_TO_WRAPPER stops.
            m_ConfettiParticles = ParticleHelper.PlayParticleSystem(m_ConfettiEffect, player.transform.position, Vector3.up, -1);
        }

        IEnumerator OnEnterReturnToWrapperDelay(FSMState from)
        {
            ParticleHelper.StopParticleSystem(m_ConfettiParticles);
            if(!ServerPrefs.Instance.FastPlay)
            {
                yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayNextGameVO("Result", null));
            }
            else
            {
                // In FastPlay a fixed 1.5 s pause takes the place of the voice line.
                yield return new WaitForSeconds(1.5f);
            }

            yield return new WaitForSeconds(0.2f);
            ChangeState(EGenericGameStates.GAME_RESULT);
        }
#endregion

#region "Public Methods" 
#endregion

#region "Private methods" 
#endregion
    }
}
