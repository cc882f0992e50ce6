/*
 * Drives Lock's tutorial; if the scene config is not a tutorial, it disables itself in Awake.
 * StartTutorial runs a fixed sequence: movement hint and practice, tutorial bomb spawners on,
 * throw hint with the gyro paused, and bomb practice. It then removes every player's bombs, turns
 * the spawners off, plays an instruction clip to its end, and raises the hint-hide and
 * practice-round-end events. MergeBombTutorial plays a merge hint once after each StartTutorial.
 */
using System.Collections;
using GalvoNor.Audio;
using Frantics.Core;
using Frantics.UI;
using GalvoNor;

namespace Frantics.Lock
{
    public class LockTutorial : BaseTutorial,
        ILockSceneContextInjector
    {
        #region Variables

        //---------------------------------------
        // VARIABLES
        //---------------------------------------
        bool m_PlayedMergedTutorial = true;

        #endregion // Variables
        #region Getters/Setters
        public LockSceneContext LockSceneContext { get; set; }

        #endregion // Getters/Setters

        #region Methods
        #region Unity

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            if (!SceneContext.Config.IsTutorial)
            {
                enabled = false;
            }
        }

        #endregion // Unity

        #region Inherited

        public override void StartTutorial()
        {
            StartCoroutine(InitialTutorialCoroutine());
            m_PlayedMergedTutorial = false;
        }

        protected override void SpecificActionAfterCalibration()
        {
            SetPlayersState(LockPlayer.EPlayerState.FREE_MOVING);
        }
        #endregion // Inherited

        private IEnumerator InitialTutorialCoroutine()
        {
            yield return PlayControlAnimation("Movement");
            // The practice waits read their lengths from LockRules in seconds.
            yield return new WaitForPlatypusRealtime(LockRules.Instance.MovemenPracticeTime);

            ((LockGameState)LockSceneContext.GameState).SetTutorialBombSpawnersActive(true);
            yield return new WaitForPlatypusRealtime(2.0f); // Time for bomb to fall
            // Gyro input is off while the throw hint plays; the lambda passed next turns it back
            // on when PlaySecundaryControlAnimation invokes it.
            SetGyroEnable(false);
            yield return PlaySecundaryControlAnimation("ThrowBomb", LockRules.Instance.SecundaryControlHoldTime, () => SetGyroEnable(true), true);
            yield return new WaitForPlatypusRealtime(LockRules.Instance.BombPracticeTime);

            // Remove all player bombs
            for (int i = 0; i < LockSceneContext.PlayerManager.PlayerCount; i++)
            {
                ((LockPlayer)LockSceneContext.PlayerManager.Players[i]).RemoveAllBombs();
            }
            // This is the same game state that was cast directly above, reached through the cached
            // SpecificGameState getter.
            LockSceneContext.SpecificGameState.SetTutorialBombSpawnersActive(false);

            AudioClipHandle aus = AudioHelper.PlayAudio(AudioList.Sounds.LOCK_INS_REAL);
            // Waits for the full clip length so the events below follow the end of the instruction
            // audio.
            yield return new WaitForPlatypusRealtime(aus.ClipLength);

            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());

            KNEvents.Instance.Raise(new PracticeRoundEndEvent());
        }

        /// <summary>
        /// Callers must yield on or start this as a coroutine, because calling it alone runs none
        /// of its body. The gyro stays off for the length of the merge animation.
        /// </summary>
        public IEnumerator MergeBombTutorial()
        {
            if(!m_PlayedMergedTutorial)
            {
                m_PlayedMergedTutorial = true;
                SetGyroEnable(false);
                yield return PlaySpecificAnimation("MergeBomb", -1f);
                SetGyroEnable(true);
            }
        }
        #endregion // Methods
    }
}
