/*
 * Tutorial for the Bouncy level. It runs only when the scene config marks a tutorial and otherwise
 * disables itself in Awake. After calibration it starts the stage round, lets players move freely
 * and shows the action button disabled. The main sequence then plays the movement and drop
 * animations, enables the button, waits out the practice times from BouncyRules and raises
 * PracticeRoundEndEvent. A separate dynamite sequence sets ShownDynamiteTutorial after its
 * animation.
 */
using UnityEngine;
using System.Collections;
using Frantics.UIClient;
using GalvoNor;
using Frantics.Core;

namespace Frantics.Bouncy
{
    public class BouncyTutorial : BaseTutorial, IBouncySceneContextInjector
    {
        bool m_HasShowDynamiteTutorial = false;

        public BouncySceneContext BouncySceneContext { get; set; }
        public bool ShownDynamiteTutorial { get { return m_HasShowDynamiteTutorial; } }

        protected override void Awake()
        {
            base.Awake();
            // Injection runs before the tutorial check, so BouncySceneContext is assigned even
            // when the component ends up disabled.
            this.Inject(gameObject);
            if (!SceneContext.Config.IsTutorial)
            {
                enabled = false;
                return;
            }
        }

        public override void StartTutorial()
        {
            StartCoroutine(StartMainSequence());
        }

        public void StartDynamiteTutorial()
        {
            StartCoroutine(StartDynamiteSequence());
        }

        protected override void SpecificActionAfterCalibration()
        {
            BouncySceneContext.StageManager.StartRound();
            SetPlayersState(BouncyPlayer.EPlayerState.FREE_MOVING);
            SetClientUIStates(UIClientStates.ACTION_BUTTON);
            SetActionButtonEnable(false);
        }

        private IEnumerator StartMainSequence()
        {
            yield return PlayControlAnimation("MovementTutorial");

            yield return new WaitForSeconds(BouncyRules.Instance.MovePracticeTime);

            yield return PlaySecundaryControlAnimation("DropTutorial", BouncyRules.Instance.SecundaryControlHoldTime,
                () =>
                {
                    // The action button becomes usable only through this callback of the drop
                    // animation.
                    SetActionButtonEnable(true);
                });

            yield return new WaitForSeconds(BouncyRules.Instance.JumpPracticeTime);

            KNEvents.Instance.Raise(new PracticeRoundEndEvent());
        }

        private IEnumerator StartDynamiteSequence()
        {
            yield return PlaySpecificAnimation("Dynamite", BouncyRules.Instance.DynamiteTutorialDuration);
            // The flag is set only after the animation coroutine completes; if the sequence is
            // stopped earlier, it stays false.
            m_HasShowDynamiteTutorial = true;
        }
    }
}
