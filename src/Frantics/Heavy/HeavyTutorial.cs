/*
 * Scripted heavy practice round. StartTutorial switches to the round camera, starts the sequence
 * and disables the action button; the sequence freezes players, blocks stomping and closes their
 * gates, shows the movement animation, waits, spawns practice balls, then plays the stomp
 * animation whose callback re-enables the button and unblocks stomping. After the stomp practice
 * time it clears balls, resets players, hides the hint and raises the practice-round-end event.
 * HeavySceneContext must be injected, which Awake does, before StartTutorial runs.
 */
using System.Collections;
using Frantics.Core;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using UnityEngine;

namespace Frantics.Heavy
{
    public class HeavyTutorial : BaseTutorial, IHeavySceneContextInjector
    {
        private IEnumerator InitialTutorial()
        {
            // The cast requires the scene's manager to be a HeavyPlayerManager.
            var heavyPlayerManager = (HeavyPlayerManager)HeavySceneContext.PlayerManager;

            for(int i = 0; i < heavyPlayerManager.PlayerCount; i++)
            {
                heavyPlayerManager.Players[i].DisableMovement();
                ((HeavyPlayer)heavyPlayerManager.Players[i]).BlockStompInTutorial(true);
                ((HeavyPlayer)heavyPlayerManager.Players[i]).PlayerZone.CloseGate();
            }
            
            // Players remain frozen through this animation and the movement practice wait.
            yield return PlayControlAnimation("Movement");

            yield return new WaitForSeconds(HeavySceneContext.HeavyRules.MovementPracticeDuration);
            heavyPlayerManager.SpawnPracticeBalls();
            // The clients' action button UI is shown here, but the button itself stays disabled
            // until the stomp animation's callback.
            SetClientUIStates(UIClientStates.ACTION_BUTTON);

            yield return new WaitForSeconds(HeavySceneContext.HeavyRules.DelayBeforeStomp);

            // The callback both enables the button and unblocks stomping, so players can stomp
            // only after this animation reaches it.
            yield return PlaySecundaryControlAnimation("Stomp", HeavyRules.Instance.SecundaryControlHoldTime, () =>
            {
                SetActionButtonEnable(true);
                for (int i = 0; i < heavyPlayerManager.PlayerCount; i++)
                {
                    ((HeavyPlayer)heavyPlayerManager.Players[i]).BlockStompInTutorial(false);
                }
            }, true);

            yield return new WaitForSeconds(HeavySceneContext.HeavyRules.StompPracticeDuration);
            heavyPlayerManager.RemovePracticeBalls();
            // Balls are removed before players are reset, then the two events close the hint and
            // the round.
            heavyPlayerManager.ResetPlayers();
            
            KNEvents.Instance.Raise(new UIServerMessageWidget.HideHintEvent());
            KNEvents.Instance.Raise(new PracticeRoundEndEvent());
        }

        public HeavySceneContext HeavySceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(this.gameObject);
        }

        public override void StartTutorial()
        {
            HeavySceneContext.SpecificGameState.SetRoundCamera();

            StartCoroutine(InitialTutorial());
            // Runs after the coroutine has already executed up to its first yield, so players are
            // frozen by then.
            SetActionButtonEnable(false);
        }

        protected override void SpecificActionAfterCalibration()
        {
            // Used after calibration to let players move freely with the action button shown.
            SetPlayersState(HeavyPlayer.EPlayerState.FREE_MOVING);
            SetClientUIStates(UIClientStates.ACTION_BUTTON);
        }
    }
}
