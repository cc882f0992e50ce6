/*
 * Runs a Kings level's match by overriding the base game-state hooks, with the scene's camera
 * controller, player manager, platform, win meter and hill trigger doing the work. Starting the
 * level mounts players on the cannon, except in a tutorial, and moves to the game intro. Each
 * round intro applies boosts and moves the platform on stage. Entering the round enables the
 * action launchers. The round update runs a one-shot interrupt timer. The result hooks tilt and
 * hide the platform and strip coin-magnet boosts. A round reset puts the hill, meter and players
 * back for the next intro. When the game timer runs out, whoever is on the hill scores.
 */
using UnityEngine;
using System.Collections;
using Frantics.Boosts;
using Frantics.UIClient;
using Frantics.Kings;
using Frantics.Core;
using GalvoNor;
using System.Linq;
using GalvoNor.Audio;
using LansaRex.Trophies;

namespace Frantics.Kings
{
    public class KingsGameState : GameStateBase, IKingsSceneContextInjector
    {
        private float m_InterruptTimer;
        private bool m_FirstTimeConditionInterrupt;
        private AudioClipHandle m_FoxInterruptHandle;

        private KingsCameraController m_KingsCameraController;
        private KingsPlayerManager m_KingsPlayerManager;
        public KingsSceneContext KingsSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // Runs before the casts below, which read KingsSceneContext.
            this.Inject(gameObject);
            m_UsingNewPracticeFlow = true;
            // A direct cast, so Awake throws InvalidCastException if the base camera controller or
            // the scene's player manager is not the Kings type.
            m_KingsCameraController = (KingsCameraController)m_CameraController;
            m_KingsPlayerManager = (KingsPlayerManager)KingsSceneContext.PlayerManager;
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();
            if (!SceneContext.Config.IsTutorial)
            {
                ((KingsPlayerManager)KingsSceneContext.PlayerManager).MountPlayersToCannon();
            }
            // In fast play the Fox object is hidden and the camera jumps to gameplay with a
            // zero-length transition, which skips the intro presentation.
            ChangeState(EGenericGameStates.INTRO_TO_GAME);
            if (ServerPrefs.Instance.FastPlay)
            {
                SceneContext.Fox.gameObject.SetActive(false);
                ((KingsCameraController)(KingsSceneContext.CameraController)).SetGamePlayCamera(0.0f);
            }
        }

        protected override IEnumerator OnEnterIntroToRound(FSMState fromState)
        {
            if (SceneContext.Config.IsTutorial && CurrentRound == 1)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_INS_TIMER);
            }
            yield return new WaitForSeconds(0.1f);
            
            // Boosts are applied and the platform is moved in before the base round intro runs.
            // The 0.4 s and 1.0 s waits pad the intro on either side.
            m_PlayerManager.ApplyAllPlayersBoost(true);
            KingsSceneContext.KingsPlatform.MoveToStage();
            yield return new WaitForSeconds(0.4f);
            yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
            yield return new WaitForSeconds(1.0f);
        }

        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            ChangeState(EGenericGameStates.ROUND);
        }

        protected override IEnumerator OnEnterRound(FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);

            // Restarts the interrupt count for this round. OnRoundUpdate advances it only until
            // the interrupt has fired once.
            m_InterruptTimer = 0;
            m_PlayerManager.UpdateAllClientStatesUI(UIClientStates.ACTION_LAUNCHER);
            ((KingsPlayerManager)m_PlayerManager).SetAllActionLaunchersEnabled(true);
        }

        protected override void OnRoundUpdate()
        {
            base.OnRoundUpdate();

            // After the interrupt has fired, the timer is no longer advanced, so zeroing it here
            // lets this block run once. It fades out the interrupt sound when the win meter
            // reports two players.
            if (m_FirstTimeConditionInterrupt && KingsSceneContext.KingsWinMeter.playerCount == 2 && m_InterruptTimer != 0)
            {
                m_InterruptTimer = 0;
                if (m_FoxInterruptHandle != null && m_FoxInterruptHandle.IsPlaying)
                {
                    AudioHelper.StopAudio(m_FoxInterruptHandle, 0.5f);
                }
            }

            if (!m_FirstTimeConditionInterrupt)
            {
                m_InterruptTimer += Time.deltaTime;
                // Once the elapsed round time passes the rules' InterruptTimer, the interrupt
                // sound starts, but only if no handle is held yet. The flag is set either way, so
                // the count stops.
                if (m_InterruptTimer > KingsSceneContext.KingsRules.InterruptTimer)
                {
                    if (m_FoxInterruptHandle == null)
                    {
                        m_FoxInterruptHandle = AudioHelper.PlayAudio(AudioList.Sounds.KINGS_FOX_INTERRUPT);
                    }
                    m_FirstTimeConditionInterrupt = true;
                }
            }
        }

        protected override IEnumerator OnEnterResultRound(FSMState fromState)
        {
            // Sets the win camera and lifts the platform off stage before the base result runs.
            // Coin-magnet boosts are cleared only after the final round.
            m_KingsCameraController.SetWinCamera(0.5f);
            KingsSceneContext.KingsPlatform.TiltBack();
            AudioHelper.PlayAudio(AudioList.Sounds.KINGS_PLATFORM_UP);
            KingsSceneContext.KingsPlatform.HideFromStage();
            if (IsLastRound)
            {
                RemoveCoinMagnetBoost();
            }

            yield return StartCoroutine(base.OnEnterResultRound(fromState));
        }

        protected override void OnRoundReset()
        {
            // Moves back to the round intro, then clears the camera, players, meter and hill. It
            // remounts players on the cannon and disables launchers until OnEnterRound enables
            // them again.
            ChangeState(EGenericGameStates.INTRO_TO_ROUND);
            base.OnRoundReset();
            m_KingsCameraController.SetGamePlayCamera(0.0f);
            m_PlayerManager.ResetPlayers();
            KingsSceneContext.KingsWinMeter.Reset();
            KingsSceneContext.KingsHillTrigger.Reset();
            ((KingsPlayerManager)KingsSceneContext.PlayerManager).MountPlayersToCannon();
            ((KingsPlayerManager)m_PlayerManager).SetAllActionLaunchersEnabled(false);
        }

        protected override void OnGameTimerFinished()
        {
            // Passing true scores everyone on the hill regardless of the rules' required count,
            // and the return value is how many scored. For example, four players all on the hill,
            // with at least one not AI-controlled, unlocks the trophy.
            int playersNumber = KingsSceneContext.KingsHillTrigger.AddPointsToPlayersOnHill(true);
            if (playersNumber == m_PlayerManager.PlayerCount
                && m_PlayerManager.Players.Any(p => !p.PlayerData.IsControlledByAI))
            {
                TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.KingsOfFrantics);
            }

            // Empties the hill and idles every player before coin magnets are removed and the base
            // finishes the game.
            KingsSceneContext.KingsHillTrigger.Reset();
            m_PlayerManager.ChangeAllPlayerState(KingsPlayer.EPlayerState.IDLE);
            RemoveCoinMagnetBoost();
            base.OnGameTimerFinished();
        }

        public override IEnumerator FoxIntroGame()
        {
            if (ServerPrefs.Instance.FastPlay)
            {
                ((KingsCameraController)KingsSceneContext.CameraController).SetGamePlayCamera(0.0f);
            }
            else
            {
                yield return StartCoroutine(KingsSceneContext.Fox.PlayFoxSwingIntro(0.4f, 0.4f));
            }
        }
        protected override IEnumerator OnEnterResultGame(FSMState fromState)
        {
            RemoveCoinMagnetBoost();
            yield return StartCoroutine(base.OnEnterResultGame(fromState));
        }

        private void RemoveCoinMagnetBoost()
        {
            // Any player holding a coin magnet loses all of its boosts, not just the magnet.
            m_PlayerManager.Players.ForEach(p =>
            {
                if (p.HasTypeOfBoost(BoostType.CoinMagnet))
                {
                    p.RemoveAllBoosts(false);
                }
            });
        }
    }
}
