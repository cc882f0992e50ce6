/*
 * Runs the bike tutorial as a chain of coroutines, one per stage, each waiting on
 * m_PlayingTutorial so that only one stage's sequence plays at a time. TriggerNextTutorialStep
 * advances m_CurrentStep and starts the matching coroutine; it runs once every guid gathered by
 * FillPlayerGuid has reported its trigger, or when a forced-tutorial event arrives, which can
 * first respawn the players at a track percentage. Steps one to three open their gate animators
 * and start the next trigger's timeout; the last step idles the players, loads track 1, resumes
 * coin spawners and raises the practice-round end event. Outside tutorial configs the component
 * switches itself off.
 */
namespace Frantics.Bike
{
    using GalvoNor;
    using GalvoNor.Audio;
    using Frantics.Core;
    using Frantics.PlayerComponents;
    using Frantics.UIClient;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    //============================================================================
    public class BikeTutorial : BaseTutorial, IBikeSceneContextInjector
    {
        //========================================================================
        #region Scene Context Variables 
        public BikeServerSceneContext BikeSceneContext { get; set; }
        #endregion

        #region Serialized Fields 
        [SerializeField]
        private BikeTutorialTrigger[] m_TutorialTriggers;

        [SerializeField]
        private GameObject[] m_TutorialGates;
        #endregion

        #region Private Variables
        /// <summary>
        /// Changed only by the pre-increment in TriggerNextTutorialStep.
        /// </summary>
        private TutorialStage m_CurrentStep;
        private bool m_AnyPlayerDied;
        /// <summary>
        /// True while a step's sequence runs; later steps wait on it, so they queue instead of
        /// overlapping.
        /// </summary>
        private bool m_PlayingTutorial;

        /// <summary>
        /// Guids still expected at the current trigger; refilled at the start of each step.
        /// </summary>
        private List<string> m_RemainingPlayers = new List<string>();
        #endregion

        #region Private Functions

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
            // Returning before subscribing means no tutorial events are handled outside tutorials.
            if (!SceneContext.Config.IsTutorial)
            {
                enabled = false;
                return;
            }

            KNEvents.Instance.AddListener<Bike_TutorialTriggered>(TutorialTriggered);
            KNEvents.Instance.AddListener<Bike_ForceTutorial>(ForceTutorial);
        }

        /// <summary>
        /// Called when the base class determines we should begin the tutorial
        /// </summary>
        public override void StartTutorial()
        {
            List<ServerPlayer> players = BikeSceneContext.PlayerManager.Players;
            for (int i = 0; i < players.Count; i++)
            {
                BikeSceneContext.SpecificCameraController.AddTutorialTrackedObject(players[i].gameObject);
            }

            StartCoroutine(TutorialStep1());
            // The button stays off until step one's control animation callback turns it back on.
            SetActionButtonEnable(false);

            // All the different tutorial segments and objects are currently in a self-contained state, and we don't need to initialize them
        }

        /// <summary>
        /// With ForceRespawn, the spawner is moved to the event's percentage before each player's
        /// button is released and the player respawned there; the step advances either way.
        /// </summary>
        public void ForceTutorial(Bike_ForceTutorial e)
        {
            if (e.ForceRespawn)
            {
                BikeSceneContext.TrackManager.UpdateSpawnerPosition(e.TrackPercentage);
                
                for (int i = 0; i < BikeSceneContext.PlayerManager.Players.Count; i++)
                {
                    var p = BikeSceneContext.PlayerManager.Players[i] as BikePlayer;
                    p.BaseClientState.ActionButtonInteractable = false;
                    p.BikeButtonUp();
                    BikeSceneContext.SpecificPlayerManager.SpawnPlayerToPosition(p.Guid);
					ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_IMP_WHITEPUFF, p.cachedTransform.position, Vector3.up);
				}

            }

            TriggerNextTutorialStep();
        }


        public void TutorialTriggered(Bike_TutorialTriggered e)
        {
            // Removing an unknown or repeated guid changes nothing; the step advances whenever the
            // list is empty after the removal.
            m_RemainingPlayers.Remove(e.PlayerGuid);
            if (m_RemainingPlayers.Count == 0)
            {
                TriggerNextTutorialStep();
            }
            return;
        }



        #region IMPORTANT!!! Tutorial Triggers must start from index 0 and sequentially go up from there with no gaps. This is to ensure only one trigger is started at a time without a more fancy solution
        
        /// <summary>
        /// Players are re-added to the camera because entering a trigger removes them.
        /// </summary>
        public void TriggerNextTutorialStep()
        {
            List<ServerPlayer> players = BikeSceneContext.PlayerManager.Players;
            for (int i = 0; i < players.Count; i++)
            {
                BikeSceneContext.SpecificCameraController.AddTutorialTrackedObject(players[i].gameObject);
            }

            // Each case deactivates the trigger of the step just finished, which also cancels its
            // timeout through the trigger's OnDisable if it had started counting.
            switch (++m_CurrentStep)
            {
            case TutorialStage.First:
                StartCoroutine(TutorialStep1());

                break;

            case TutorialStage.Second:
                m_TutorialTriggers[0].gameObject.SetActive(false);

                StartCoroutine(TutorialStep2());

                break;

            case TutorialStage.Third:
                m_TutorialTriggers[1].gameObject.SetActive(false);

                StartCoroutine(TutorialStep3());

                break;

            case TutorialStage.Fourth:
                m_TutorialTriggers[2].gameObject.SetActive(false);
                StartCoroutine(EndTutorial());

                break;
            }
        }
        #endregion


        IEnumerator TutorialStep1() 
        {


            D.GameLog("Bike: Tutorial step 1 triggered: " + Time.time);

            // Queues behind any step still playing.
            yield return new WaitWhile(() => m_PlayingTutorial);

            D.GameLog("Bike: Tutorial step 1 started: " + Time.time);

            m_PlayingTutorial = true;

            // Refilled before the trigger can report, so reports from this step count against a
            // full list.
            FillPlayerGuid();

            // Start tutorial camera
            float camDuration = BikeSceneContext.BikeRules.InitialCameraTransition;

            BikeSceneContext.SpecificCameraController.SetStartTutorialCam(camDuration);

            yield return new WaitForSeconds(camDuration);

            // Switch to the correct camera for tutorial
            camDuration = 1.5f;
            BikeSceneContext.SpecificCameraController.SetTutorialDriveCamera(camDuration);

            // Wait for camera to finish
            yield return new WaitForSeconds(camDuration + 0.33f);

            AudioHelper.PlayAudio(AudioList.Sounds.BIKE_INS_DRIVEFAST);

            // The callback frees the players, shows the action button UI and opens the first
            // gates.
            yield return PlaySecundaryControlAnimation("Control", BikeRules.Instance.DurationTutorialControl, () => 
            {
                SetPlayersState(BikePlayer.EPlayerState.FREE_MOVING);
                SetClientUIStates(UIClientStates.ACTION_BUTTON);
                SetActionButtonEnable(true);

                UpdateGates(0);

            }, true, true);

            //Start to listen after 2nd instruction
            m_TutorialTriggers[0].StartGlobalCounter();

            // Clearing the flag releases any step queued behind this one.
            m_PlayingTutorial = false;
        }

        IEnumerator TutorialStep2() 
        {
            D.GameLog("Bike: Tutorial step 2 triggered: " + Time.time);

            yield return new WaitWhile(() => m_PlayingTutorial);

            D.GameLog("Bike: Tutorial step 2 started: " + Time.time);

            m_PlayingTutorial = true;

            FillPlayerGuid();

            AudioHelper.PlayAudio(AudioList.Sounds.BIKE_INS_RELEASE);

            yield return PlaySecundaryControlAnimation("Control2", BikeRules.Instance.SecundaryControlHoldTime, () => 
            {
                SetActionButtonEnable(true);
            }, true, false);

            // Gate 1 opens only after this configured pause.
            yield return new WaitForSeconds(BikeRules.Instance.DelayAfterTutorial2);

            UpdateGates(1);

            m_TutorialTriggers[1].StartGlobalCounter();

            m_PlayingTutorial = false;
        }

        IEnumerator TutorialStep3() 
        {
            D.GameLog("Bike: Tutorial step 3 triggered: " + Time.time);

            yield return new WaitWhile(() => m_PlayingTutorial);

            D.GameLog("Bike: Tutorial step 3 started: " + Time.time);

            m_PlayingTutorial = true;
            FillPlayerGuid();


            AudioClipHandle audio = AudioHelper.PlayAudio(AudioList.Sounds.BIKE_INS_TRYAGAIN);
            // Without an audio handle there is no clip length to wait on, so only the fixed delay
            // applies.
            if (audio != null)
            {
                yield return new WaitForSeconds(audio.ClipLength);
            }


            yield return new WaitForSeconds(BikeRules.Instance.DelayAfterTutorial3);

            UpdateGates(2);

            SetActionButtonEnable(true);

            m_TutorialTriggers[2].StartGlobalCounter();

            m_PlayingTutorial = false;
        }

        IEnumerator EndTutorial() 
        {
            D.GameLog("Bike: Tutorial step 4 triggered: " + Time.time);

            yield return new WaitWhile(() => m_PlayingTutorial);

            m_PlayingTutorial = true;

            D.GameLog("Bike: Tutorial step 4 started: " + Time.time);

            yield return new WaitForSeconds(2.0f);

            D.GameLog("Moving to the track!");

            // Players are idled before the race track loads; LoadLevel gets no players, so the
            // manager keeps its earlier array.
            BikeSceneContext.SpecificPlayerManager.UpdateAllPlayers<BikePlayer>((p) => p.ChangeState(BikePlayer.EPlayerState.IDLE));


            // Set desired track
            BikeSceneContext.TrackManager.LoadLevel(1);
            SetActionButtonEnable(true);

            BikeSceneContext.GameState.ResumeCoinSpawners();

            // Signals that the practice part is over.
            KNEvents.Instance.Raise(new PracticeRoundEndEvent());

            m_PlayingTutorial = false;
        }

        private void FillPlayerGuid()
        {
            m_RemainingPlayers.Clear();
            this.BikeSceneContext.PlayerManager.ForEach<ServerPlayer>((p) =>
            {
                m_RemainingPlayers.Add(p.Guid);
            });
        }

        /// <summary>
        /// Every Animator under the gate gets the Open trigger, and the first collider under each
        /// becomes a trigger so bikes pass through it.
        /// </summary>
        private void UpdateGates(int step)
        {
            D.GameLog("Bike: Update tutorial gates: "+step);
            var anims = m_TutorialGates[step].GetComponentsInChildren<Animator>();
            for (int i = 0; i < anims.Length; i++)
            {
                anims[i].SetTrigger("Open");
                anims[i].gameObject.GetComponentInChildren<Collider>().isTrigger = true; 
            }

        }

        private void OnBananaPicked(BikeBananaPicked e)
        {
            KNEvents.Instance.RemoveListener<BikeBananaPicked>(OnBananaPicked);
            StartCoroutine(StartBanana());
        }

        IEnumerator StartBanana()
        {
            yield return null;
        }

        #endregion
    }
}
