/*
 * Runs the practice round, and turns itself off when the scene is not configured as a tutorial.
 * The intro shows avatar animations with random excited sounds for five seconds, moves the camera
 * to racing, plays a control animation and then sets every player to RACE. A timer ends the
 * tutorial after TutorialSkipDuration either way. Each player who reaches the trigger is set idle,
 * told to wait and dropped from the camera; once no one is in RACE, the tutorial ends early.
 * FinishTutorial runs its work only once, guarded by m_IsFinished. It switches to the assembly
 * camera, starts assembling and raises PracticeRoundEndEvent.
 */
using System;
using System.Collections;
using System.Linq;
using static D;
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UIClient;
using UnityEngine;
using UnityEngine.Events;
using GalvoNor;
using Random = UnityEngine.Random;

namespace Frantics.Hot
{
    public class HotTutorial : BaseTutorial, IHotSceneContextInjector
    {
        public HotSceneContext HotSceneContext { get; set; }

        [SerializeField]
        private SpawnManager m_Spawn;
        public SpawnManager Spawn => m_Spawn;

        [SerializeField]
        private HotTutorialTrigger m_TutorialTrigger;

        /// <summary>
        /// Set once the tutorial ends, so the early end and the timer end cannot both run it.
        /// </summary>
        private bool m_IsFinished = false;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            if (!SceneContext.Config.IsTutorial)
            {
                // When disabled, the trigger callback is never hooked up, so players crossing the
                // trigger are ignored.
                enabled = false;
                return;
            }

            m_TutorialTrigger.OnPlayerEnter = new UnityAction<string>(OnPlayerEnter);
        }

        private void OnPlayerEnter(string guid)
        {
            GameLog.Invoke("OnPlayerEnter - guid: " + guid);

            var player = (HotPlayer) HotSceneContext.PlayerManager.GetPlayerFromGuid(guid);

            // The player is made IDLE first, so they are no longer counted among the players still
            // in RACE below.
            player.ChangeState(HotPlayer.EPlayerState.IDLE);

            HotSceneContext.PlayerManager.UpdateClientState(player.Guid, UIClientStates.WAIT_FOR_OTHER_PLAYERS);

            // check if we should end the race for everyone
            var playersNotFinished = HotSceneContext.PlayerManager.Players
                .Where(p => Equals(p.CurrentState, HotPlayer.EPlayerState.RACE)).ToList();

            GameLog.Invoke("OnPlayerEnter - playersNotFinished: " + playersNotFinished.Count);

            ((HotCameraController) HotSceneContext.CameraController).RemoveTrackedPlayer(player);

            // The last racer reaching the trigger ends the tutorial early; if the timer has
            // already ended it, nothing more happens.
            if (playersNotFinished.Count == 0 && !m_IsFinished)
            {
                FinishTutorial();
            }
        }

        private void FinishTutorial()
        {
            if (m_IsFinished)
                return;

            // The client UI is switched before the hint coroutine moves the camera.
            HotSceneContext.PlayerManager.UpdateAllClientStatesUI(UIClientStates.LOOK_AT_TV);

            StartCoroutine(ShowHintAndStart());

            SceneContext.ServerUI.HidePracticeSign();

            // Because the flag is set, a later call from the trigger or from the timer returns at
            // once.
            m_IsFinished = true;
        }

        public void SpawnPlayers()
        {
            var players = HotSceneContext.PlayerManager.Players;
            // The spawn manager is told the player count before spawn points are taken from it.
            m_Spawn.Init(players.Count);

            foreach (HotPlayer player in players)
            {
                Transform spawnPoint = m_Spawn.GetNextSpawnPoint();

                player.transform.position = spawnPoint.position;
                player.ApplyAssembleParts(HotSceneContext.PartManager.GetDefaultParts());
                player.UpdateVehicleParts(true, true);
            }
        }

        public override void StartTutorial()
        {
            StartCoroutine(StartTutorialSequence());
        }

        private IEnumerator StartTutorialSequence()
        {
            StartCoroutine(SceneContext.ServerUI.AnimateShowPracticeSign());

            // "Pick Me" appears twice. Random sort keys shuffle the four triggers, and Take keeps
            // one per player; for example, three players get three of the four.
            var animationTriggers = new[] {"Blend Tree Car", "Pick Me", "Win", "Pick Me"};

            animationTriggers = animationTriggers.OrderBy(x => Random.Range(0, int.MaxValue))
                .Take(HotSceneContext.PlayerManager.PlayerCount).ToArray();

            HotSceneContext.ServerUI.ScoreTableVisible = false;

            for (int i = 0; i < HotSceneContext.PlayerManager.PlayerCount; i++)
            {
                HotSceneContext.PlayerManager.Players[i].AvatarView.TriggerAnimation(animationTriggers[i]);
                // Each animator gets its own random Offset value between 0 and 1.
                HotSceneContext.PlayerManager.Players[i].AvatarView.Animator.SetFloat("Offset", UnityEngine.Random.value);
            }
            ((HotCameraController) HotSceneContext.CameraController).PlayAnimationOnTutorialCamera();

            float startAnimationTimeStamp = Time.time;
            // The first sound comes 0.2 to 0.5 s in, and each later one 1 to 2.5 s after the last.
            // For example, sounds at 0.3 and 2.0 fall within the five-second loop, which checks
            // once per frame.
            float nextRandomAnimalSoundTime = UnityEngine.Random.Range(0.2f, 0.5f);
            while (Time.time - startAnimationTimeStamp < 5)
            {
                if (Time.time - startAnimationTimeStamp > nextRandomAnimalSoundTime)
                {
                    AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EXCITED,
                        HotSceneContext.PlayerManager.Players[UnityEngine.Random.Range(0, HotSceneContext.PlayerManager.PlayerCount)].AvatarInfo.AvatarID, false);
                    nextRandomAnimalSoundTime += UnityEngine.Random.Range(1.0f, 2.5f);
                }

                yield return null;
            }

            var cameraController = (HotCameraController) HotSceneContext.CameraController;
            var tutCamPos = cameraController.GetTutorialCameraPosition();
            cameraController.SwitchToRacingCamera(tutCamPos, HotRules.Instance.TutorialToRaceCameraDuration);

            // Waits for the camera transition plus a 0.3 s margin before the control animation
            // starts.
            yield return new WaitForPlatypusRealtime(HotRules.Instance.TutorialToRaceCameraDuration + 0.3f);

            // Runs alongside this coroutine, so the skip timer below starts at the same moment
            // rather than after the animation.
            StartCoroutine(ShowIntroVideos());

            yield return new WaitForPlatypusRealtime(HotRules.Instance.TutorialSkipDuration);

            // Ends the tutorial even if some players never reached the trigger; if it has already
            // ended, the guard returns.
            FinishTutorial();
        }

        private IEnumerator ShowIntroVideos()
        {
            // Players are switched to RACE only after this animation.
            yield return PlayControlAnimation("DriveToGarage", 5f);

            HotSceneContext.PlayerManager.ChangeAllPlayerState(HotPlayer.EPlayerState.RACE);
        }

        private IEnumerator ShowHintAndStart()
        {
            ((HotCameraController) HotSceneContext.CameraController).SwitchToAssembleCamera(2.5f);

            // The camera blend takes 2.5 s. Assembling starts 1 s in and the score table returns
            // at 2.5 s, just before the event is raised.
            yield return new WaitForSeconds(1f);

            ((HotPlayerManager) HotSceneContext.PlayerManager).InitAssembling(true);

            yield return new WaitForSeconds(1.5f);

            HotSceneContext.ServerUI.ScoreTableVisible = true;

            KNEvents.Instance.Raise(new PracticeRoundEndEvent());
        }

        public IEnumerator ShowAssemblyTutorial()
        {
            yield return PlaySpecificAnimation("Hot_ITems", -1f);
        }
    }
}
