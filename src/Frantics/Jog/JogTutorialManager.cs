/*
 * Runs the Jog practice round as a series of steps started by level colliders: tutorial enter and
 * exit events pick a coroutine that shows a control hint, unlocks one player ability and adjusts
 * grid gravity or animation speed. StartTutorial locks jumping and lane moving and turns on
 * invincibility, and each step then re-enables what it teaches. The start-jump step hands off to a
 * checker that waits for every player to be jumping, and then the exit step restores gravity and
 * normal speed. The end step fades the server UI and then raises the practice round end event.
 */
using System.Collections;
using DG.Tweening;
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogTutorialManager : BaseTutorial, IJogSceneContextInjector
    {
        public JogSceneContext JogSceneContext { get; set; }

        public enum ETutorialStep
        {
            StartJump = 0,
            SecondJump = 1,
            AirControl = 2,
            PiggyBack = 3,
            End = 4
        }

        private JogPlayerManager m_PlayerManager;

        protected override void Awake()
        {
            base.Awake();

            // Injection fills JogSceneContext, which the cast below and the step coroutines read,
            // so it has to run before anything else here.
            this.Inject(cachedGameObject);

            // Outside a tutorial the component disables itself before subscribing, so no trigger
            // events ever reach it.
            if (!SceneContext.Config.IsTutorial)
            {
                enabled = false;
                return;
            }

            m_PlayerManager = (JogPlayerManager)JogSceneContext.PlayerManager;

            KNEvents.Instance.AddListener<Jog_TutorialTriggerEnter>(OnTutorialTriggerEnter);
            KNEvents.Instance.AddListener<Jog_TutorialTriggerExit>(OnTutorialTriggerExit);
        }

        public override void StartTutorial()
        {
            m_PlayerManager.EnableJumping(false);
            m_PlayerManager.EnableLaneMoving(false);

            m_PlayerManager.EnableInvicibility(true);
        }

        public void OnTutorialTriggerEnter(Jog_TutorialTriggerEnter e)
        {
            switch (e.step)
            {
                case JogTutorialManager.ETutorialStep.StartJump:
                    StartCoroutine(EnterTutorialStepStartJump());
                    break;
                case JogTutorialManager.ETutorialStep.SecondJump:
                    StartCoroutine(TutorialStepSecondJump());
                    break;
                case JogTutorialManager.ETutorialStep.AirControl:
                    StartCoroutine(TutorialStepAirControl());
                    break;
                case JogTutorialManager.ETutorialStep.PiggyBack:
                    StartCoroutine(TutorialStepPiggyBack());
                    break;
                case JogTutorialManager.ETutorialStep.End:
                    StartCoroutine(TutorialSetpEnd());
                    break;
            }
        }

        /// <summary>
        /// Only the start-jump step reacts to leaving its trigger; exit events for other steps are
        /// ignored.
        /// </summary>
        public void OnTutorialTriggerExit(Jog_TutorialTriggerExit e)
        {
            switch (e.step)
            {
                case JogTutorialManager.ETutorialStep.StartJump:
                    StartCoroutine(ExitTutorialStepStartJump());
                    break;
            }
        }

        private IEnumerator EnterTutorialStepStartJump()
        {
            yield return PlaySecundaryControlAnimation("FriendlessRunner_Jump", JogRules.Instance.TutorialJumpHoldDuration, delegate()
            {
                // Turning grid gravity off stops the grid manager's once-a-second downward step,
                // so players who jump stay up until the exit step turns gravity back on.
                JogSceneContext.GridManager.IsGravityEnabled = false;
                m_PlayerManager.EnableJumping(true);
                m_PlayerManager.SetAnimationSpeed(10.0f);
                StartCoroutine(CheckJumping());
            });
        }

        private IEnumerator CheckJumping()
        {
            // Players driven by AI get an upward swipe, so they jump on their own and the wait
            // below can finish.
            m_PlayerManager.ForEach<JogPlayer>((p) =>
            {
                if (p.AI != null)
                {
                    JogAI ai = (JogAI)p.AI;
                    m_PlayerManager.SwipeReceivedForID(p.PlayerID, Vector2.up);
                }
            });

            // Polled each frame; it finishes only once every player in the manager reports
            // IsJumping at the same time.
            yield return new WaitUntil(delegate()
            {
                for (int i = 0; i < m_PlayerManager.Players.Count; i++)
                {
                    if (!((JogPlayer)m_PlayerManager.Players[i]).IsJumping)
                        return false;
                }
                return true;
            });

            StartCoroutine(ExitTutorialStepStartJump());
        }

        private IEnumerator ExitTutorialStepStartJump()
        {
            JogSceneContext.GridManager.IsGravityEnabled = true;
            HideAnyTutorialAnimation(false);
            m_PlayerManager.SetAnimationSpeed(1.0f);
            StopSlowMo();
            // After one frame, StopAllCoroutines ends every coroutine on this component, including
            // a pending CheckJumping wait or hint animation and this one.
            yield return null;
            StopAllCoroutines();
        }

        private IEnumerator TutorialStepSecondJump()
        {
            AudioHelper.PlayAudio(AudioList.Sounds.JOG_INS_AGAIN);
            yield return null;
        }

        private IEnumerator TutorialStepAirControl()
        {
            yield return PlaySecundaryControlAnimation("FriendlessRunner_AirControl", JogRules.Instance.TutorialMoveHoldDuration, delegate()
            {
                m_PlayerManager.EnableLaneMoving(true);
            }, true);
        }

        private IEnumerator TutorialStepPiggyBack()
        {
            yield return PlaySecundaryControlAnimation("FriendlessRunner_AirControl", JogRules.Instance.TutorialMoveHoldDuration, delegate()
            {
                m_PlayerManager.EnableLaneMoving(true);
            }, true);
        }

        private IEnumerator TutorialSetpEnd()
        {
            // The end event is raised only after the 0.7 second fade tween has completed.
            yield return JogSceneContext.ServerUI.FadeOut(0.7f).WaitForCompletion();
            KNEvents.Instance.Raise(new Frantics.Core.PracticeRoundEndEvent());
        }
    }
}
