/*
 * Runs the ice level's game flow on top of the shared game state machine and crumbles the mountain
 * over time during a round. The start of the level picks a destruction timer table and moves to
 * the game intro, and the round intro, round, reset and practice-end hooks start players and
 * restore the mountain. During a round OnRoundUpdate counts the timer down. Each time it expires,
 * DestroyMountainPart breaks the next part, shrinks the coin spawner's radius to the largest stage
 * still standing and loads the next delay. RestartMountainParts and the physics objects'
 * RestartObject undo all of that between rounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Frantics.Core;

namespace Frantics.Ice
{
    public class IceGameState : GameStateBase, IIceSceneContextInjector
    {
        [SerializeField]
        private float m_FinalStageRadius = 3;

        /// <summary>
        /// Ordered from the start platform at index 0 outward; parts break in index order, and
        /// RestartMountainParts needs at least one entry.
        /// </summary>
        [SerializeField]
        private IceBreakableParts[] DestructibleParts;

        [SerializeField]
        private SpawnRandomPosInsideRadius m_CoinSpawner;

        /// <summary>
        /// Seconds before each part breaks: entry i is the delay leading up to breaking part i,
        /// taken from the IceRules tutorial or game table.
        /// </summary>
        private float[] m_TimeBetweenMountainDestruction;
        private float m_DestructionTimer                 = 0.0f;

        private float DestructionCooldownCounter;
        /// <summary>
        /// Index of the last broken part, or -1 when none has broken since the last restart.
        /// </summary>
        private int CurrentDestruction = -1;

        [SerializeField]
        private IceThrownCoin m_ThrownCoin;

        [SerializeField]
        private Transform m_GameCameraFocusPoint;

        [SerializeField]
        private Transform m_FailSafeCoinSpawnPoint;

        [SerializeField]
        private float m_FailSafeCoinGroundLevelCheck = 18;

        private bool m_HavePlayedFoxIntro = false;

        [SerializeField]
        private float DestructionCooldown = 8.0f;

        [SerializeField]
        private Collider m_NorAirbreakZone;

        public IcePhysicsObject[] AllPhysicsObjects;

        public IceSceneContext IceSceneContext { get; set; }

        /// <summary>
        /// Transform of the location to respawn a lost coin, such as off the edge of the mountain.
        /// </summary>
        public Transform FailSafeCoinSpawnPoint
        {
            get
            {
                return m_FailSafeCoinSpawnPoint;
            }
        }

        /// <summary>
        /// How far below the failsafe point we should to for solid ground, or grab coins.
        /// </summary>
        public float FailSafeCoinGroundLevelCheck
        {
            get
            {
                return m_FailSafeCoinGroundLevelCheck;
            }
        }

        /// <summary>
        /// Zone where airbrakes dont work.
        /// </summary>
        public Collider NoAirbreakZone
        {
            get
            {
                return m_NorAirbreakZone;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            m_UsingNewPracticeFlow = true;

            GalvoNor.KNEvents.Instance.AddListener<RoundEndedEvent>(OnRoundEnded);
            GalvoNor.KNEvents.Instance.AddListener<Core.ServerResultScreen.PlayersSpawned>(OnResultsPlayersSpawned);

            // Found once here, so only objects present and active at Awake are reset by the
            // restart paths below.
            AllPhysicsObjects = FindObjectsOfType<IcePhysicsObject>();
        }

        /// <summary>
        /// When the result screen spawns players, they are disabled and the mountain is rebuilt
        /// from its start state.
        /// </summary>
        private void OnResultsPlayersSpawned(Core.ServerResultScreen.PlayersSpawned e)
        {
            ((IcePlayerManager)m_PlayerManager).SetPlayersEnabled(false);
            RestartMountainParts();
        }

        protected override void OnStartLevel()
        {
            base.OnStartLevel();

            GalvoNor.KNEvents.Instance.Raise(new GameplayStartEvent { NumberOfPlayers = m_PlayerManager.PlayerCount });
            // Unlike OnEnterRound and RestartMountainParts, this picks the tutorial table for any
            // tutorial round, not only round 1.
            m_TimeBetweenMountainDestruction = SceneContext.Config.IsTutorial ? IceSceneContext.IceRules.TutorialMountainDestructionTimer : IceSceneContext.IceRules.GameMountainDestructionTimer;
            m_DestructionTimer = m_TimeBetweenMountainDestruction[0];

            SceneContext.ServerUI.ScoreTableVisible = false;

            // Tutorial and fast play set the main camera and game focus point right away.
            if (SceneContext.Config.IsTutorial || ServerPrefs.Instance.FastPlay)
            {
                IceCameraController cameraController = (IceCameraController)IceSceneContext.CameraController;
                cameraController.SetMainCamera();
                IceSceneContext.CameraEffectsController.FocusOnTarget(m_GameCameraFocusPoint, -1f);
            }

            ChangeState(Frantics.Core.GameStateBase.EGenericGameStates.INTRO_TO_GAME);
        }

        protected override void OnPracticeRoundFinishedEvent(Core.PracticeRoundEndEvent e)
        {
            base.OnPracticeRoundFinishedEvent(e);
            RestartMountainParts();

            for (int i = 0; i < AllPhysicsObjects.Length; i++)
            {
                AllPhysicsObjects[i].RestartObject();
            }
        }

        protected override IEnumerator OnEnterIntroToRound(GalvoNor.FSMState fromState)
        {
            // Only the first tutorial round plays the how-to-win animation, and the players' round
            // start waits until it finishes.
            if (SceneContext.Config.IsTutorial && CurrentRound == 0)
            {
                yield return IceSceneContext.Tutorial.PlayHowToWinTutorialAnimation();
            }

            ((IcePlayerManager)m_PlayerManager).StartRound();

            yield return StartCoroutine(base.OnEnterIntroToRound(fromState));
        }

        private void ShowCoinDelayed()
        {
            // Called by name through Invoke in FoxIntroGame, so renaming it breaks that call
            // without a compile error.
            m_ThrownCoin.Show();
        }

        public override void OnRoundIntroFinished()
        {
            base.OnRoundIntroFinished();
            ChangeState(GameStateBase.EGenericGameStates.ROUND);
        }

        protected override IEnumerator OnEnterRound(GalvoNor.FSMState fromState)
        {
            yield return base.OnEnterRound(fromState);

            ((IcePlayerManager)m_PlayerManager).StartMainGame();

            // Both counters restart for each round, and the destruction timer is reloaded from the
            // first entry of whichever table is chosen next.
            DestructionCooldownCounter = 0.0f;
            m_DestructionTimer = 0.0f;

            // Round 1 of a tutorial uses the tutorial table, and every other round, tutorial or
            // not, uses the game table.
            if (SceneContext.Config.IsTutorial && CurrentRound == 1)
            {
               m_TimeBetweenMountainDestruction = IceSceneContext.IceRules.TutorialMountainDestructionTimer;
            }
            else
            {
                m_TimeBetweenMountainDestruction = IceSceneContext.IceRules.GameMountainDestructionTimer;
            }

            m_DestructionTimer = m_TimeBetweenMountainDestruction[0];

            m_PlayerManager.UpdateAllClientStatesUI(UIClient.UIClientStates.ACTION_BUTTON);
        }

        protected override void OnRoundUpdate()
        {
            base.OnRoundUpdate();

            // Runs once per frame during a round. When the destruction timer reaches zero, the
            // next part breaks and DestroyMountainPart reloads the timer, so each expiry breaks
            // only one part.
            DestructionCooldownCounter -= Time.deltaTime;
            m_DestructionTimer -= Time.deltaTime;

            if(m_DestructionTimer <= 0)
            {
                DestroyNextMountainPart();
            }
        }

        private void OnRoundEnded(RoundEndedEvent e)
        {
            IceSceneContext.SpecificTutorial.SetupNextTip();
            FinishCurrentRound();
        }

        protected override void OnGameTimerFinished()
        {
            ((IcePlayerManager)m_PlayerManager).OnGameTimerFinished();
            base.OnGameTimerFinished();
        }

        protected override void OnRoundReset()
        {
            // Restores parts and physics objects and resets players, then goes back to the round
            // intro, which starts the players again.
            base.OnRoundReset();

            RestartMountainParts();

            for(int i = 0; i < AllPhysicsObjects.Length; i++)
            {
                AllPhysicsObjects[i].RestartObject();
            }

            SceneContext.PlayerManager.ResetPlayers();
            ChangeState(GameStateBase.EGenericGameStates.INTRO_TO_ROUND);
        }

        private void OnExitRoundResult(GalvoNor.FSMState to)
        {

        }

        /// <summary>
        /// Restores every part and disables its colliders, then rechooses the timer table the same
        /// way OnEnterRound does. It also returns CurrentDestruction to -1, so the next break
        /// starts from part 0.
        /// </summary>
        public void RestartMountainParts()
        {
            foreach (IceBreakableParts part in DestructibleParts)
            {
                part.Restart();
                part.DissableColliders();
            }

            if (SceneContext.Config.IsTutorial && CurrentRound == 1)
            {
                m_TimeBetweenMountainDestruction = IceSceneContext.IceRules.TutorialMountainDestructionTimer;
            }
            else
            {
                m_TimeBetweenMountainDestruction = IceSceneContext.IceRules.GameMountainDestructionTimer;
            }

            m_DestructionTimer = m_TimeBetweenMountainDestruction[0];

            // Enable the start collider only
            DestructibleParts[0].EnableStartCollider();

            CurrentDestruction = -1;

            if (m_CoinSpawner != null)
            {
                m_CoinSpawner.SetRadius(DestructibleParts[0].GetStageRadius());
            }
        }

        public void LateUpdate()
        {
            //Test code to ensure the destruction will happen
            if (Input.GetKeyDown(KeyCode.P))
            {
                // These keys work in any state, not only during a round.
                DestroyNextMountainPart();
            }

            if (Input.GetKeyDown(KeyCode.O))
            {
                RestartMountainParts();
            }
        }

        public void DestroyNextMountainPart()
        {
            // After a restart CurrentDestruction is -1, so the first call asks for part 0.
            DestroyMountainPart(CurrentDestruction + 1);
        }

        public void DestroyAllMountainParts()
        {
            // Asks for the last index, so every part not yet broken is broken in one call.
            DestroyMountainPart(DestructibleParts.Length - 1);
        }

        private void DestroyMountainPart(int DestructionLevel)
        {
            // Requests at or below the current level are ignored, so the level only moves forward
            // until RestartMountainParts sets it back to -1.
            if (DestructionLevel <= CurrentDestruction)
            {
                D.GameLog("DestructionLevel >= CurrentDestruction");
                return;
            }

            if(DestructibleParts == null)
            {
                D.GameLog("DestructibleParts == null");
                return;
            }

            if (DestructibleParts.Length == 0)
            {
                D.GameLog("DestructibleParts.Length == 0");
                return;
            }

            // A level equal to the array length passes this check, and the loop below skips
            // indexes past the end.
            if (DestructionLevel > DestructibleParts.Length)
            {
                D.GameLog("DestructionLevel > DestructibleParts.Length");
                return;
            }

            if (CurrentDestruction < 0)
            {
                //Instantly go to the lowest platform
                CurrentDestruction = 0;
            }

            AudioHelper.PlayAudio(AudioList.Sounds.ICE_PLATFORM_BREAK);

            DestructionCooldownCounter = DestructionCooldown;

            //Because we destroy the platform aswell, we need to idle the physics object when the platform starts to destroy
            if (DestructionLevel == 1)
            {
                foreach (IcePhysicsObject CObj in AllPhysicsObjects)
                {
                    if(CObj.name == "sign_slippery")
                    {
                        // Matched by GameObject name, so renaming that object in the scene
                        // silently skips this step, and only the first match is changed.
                        CObj.GetComponent<Rigidbody>().isKinematic = false;
                        break;
                    }
                }
            }

            List<IceBreakableParts> PartsToBeDestroyed = new List<IceBreakableParts>();
            // The range starts at CurrentDestruction inclusive: after a restart, level 0 breaks
            // only part 0, and the next call for level 1 passes parts 0 and 1 to DestroyPlatforms.
            for (int i = CurrentDestruction; i <= DestructionLevel; i++)
            {
                if (DestructibleParts.Length > i)
                {
                    PartsToBeDestroyed.Add(DestructibleParts[i]);
                }
            }

            foreach (IceBreakableParts CurrentPart in PartsToBeDestroyed)
            {
                CurrentPart.DestroyPlatforms();
            }

            //Find stage trigger radius
            float NewStageTriggerRadius = -1;
            // Picks the largest stage radius among parts still standing. For example, with radii
            // 12, 8 and 5 and part 0 broken, the spawner radius becomes 8.
            for (int i = 0; i < DestructibleParts.Length; i++)
            {
                if (!DestructibleParts[i].IsDestroyed() && DestructibleParts[i].GetStageRadius() > NewStageTriggerRadius)
                {
                    NewStageTriggerRadius = DestructibleParts[i].GetStageRadius();
                }
            }

            //No mountains left then the red zone should be close to the coin
            if (NewStageTriggerRadius < 0)
            {
                NewStageTriggerRadius = m_FinalStageRadius;
            }

            if (m_CoinSpawner != null)
            {
                m_CoinSpawner.SetRadius(NewStageTriggerRadius);
            }

            CurrentDestruction = DestructionLevel;
            //Time to destroy next
            if(m_TimeBetweenMountainDestruction.Length > DestructionLevel + 1)
            {
                // With a table of 20, 15 and 10 seconds, breaking part 0 loads 15. Breaking part 2
                // finds no entry at index 3 and falls to 10000 seconds.
                m_DestructionTimer = m_TimeBetweenMountainDestruction[DestructionLevel + 1];
            }
            else
            {
                m_DestructionTimer = 10000;
            }
        }

        private void OnDrawGizmosSelected()
        {
            Color _hightlightColor = Color.red;
            _hightlightColor.a = 0.5f;
            Gizmos.color = _hightlightColor;

            // The sphere sits at world x and z zero, at the height given by
            // m_FailSafeCoinGroundLevelCheck, not at the fail-safe spawn point.
            Gizmos.DrawSphere(new Vector3(0, m_FailSafeCoinGroundLevelCheck, 0), 1);
        }

        public override IEnumerator FoxIntroGame()
        {
            IceCameraController cameraController = (IceCameraController)IceSceneContext.CameraController;

            // Fast play skips the fox and coin sequence and sets the final camera at once.
            if (ServerPrefs.Instance.FastPlay)
            {
                cameraController.SetMainCamera();
                IceSceneContext.CameraEffectsController.FocusOnTarget(m_GameCameraFocusPoint, -1f);
            }
            else
            {
                cameraController.LookAtFox();

                IceSceneContext.CameraEffectsController.FocusOnTarget(SceneContext.Fox.FoxAnimator.transform, -1.0f);

                // The coin is shown on a timer that runs alongside the fox clip rather than after
                // it.
                Invoke("ShowCoinDelayed", 1.73f);

                yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayFoxClip("FoxIntro", AudioList.Sounds.NONE));

                SceneContext.Fox.FoxAnimator.SetTrigger("Throwing Coin");

                m_ThrownCoin.Throw();

                IceSceneContext.CameraEffectsController.FocusOnTarget(m_ThrownCoin.transform, -1.0f);

                cameraController.TrackCoin(m_ThrownCoin.gameObject);

                // Coin tracking and the pause before the main camera both take their lengths from
                // IceRules.
                yield return new WaitForSeconds(IceRules.Instance.WaitWhileTrackingCoin);

                cameraController.UntrackCoin();

                yield return new WaitForSeconds(IceRules.Instance.WaitToLoadMainCamera);

                cameraController.SetMainCamera();
                IceSceneContext.CameraEffectsController.FocusOnTarget(m_GameCameraFocusPoint, -1f);
            }
        }
    }
}
