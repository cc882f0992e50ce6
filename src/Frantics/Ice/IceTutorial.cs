/*
 * Runs the ice game's tutorial sequence. It shows the tutorial wall and plays movement and jump
 * prompts with stacking turned off. It then breaks the wall and signals the end of the practice
 * round. Awake shows the wall only when the scene config marks a tutorial, and otherwise disables
 * the component. OnDisable and OnDestroy both re-enable player controls. SetupNextTip hands the
 * configured tips to the server UI, one per call.
 */
using Frantics.Core;
using Frantics.Jog;
using Frantics.UI;
using GalvoNor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Ice
{
    public class IceTutorial : BaseTutorial, IIceSceneContextInjector
    {
        [SerializeField]
        private bool m_UseServerTips;

        [SerializeField]
        private List<HintSetup> m_Tips;

        [SerializeField]
        private IceExplodeWall m_TutorialWall;

        private int m_CurrentTipsIndex = 0;

        public IceSceneContext IceSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            // Reads the injected context, so it must come after Inject.
            m_TutorialWall.cachedGameObject.SetActive(IceSceneContext.Config.IsTutorial);

            if (!SceneContext.Config.IsTutorial)
            {
                enabled = false;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (IceSceneContext != null && IceSceneContext.PlayerManager != null)
            {
                IceSceneContext.SpecificPlayerManager.ControllsAreDisabled = false;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (IceSceneContext != null && IceSceneContext.PlayerManager != null)
            {
                IceSceneContext.PlayerManager.ControllsAreDisabled = false;
            }
        }

        public override void StartTutorial()
        {
            StartCoroutine(TutorialMovement());

            SetActionButtonEnable(false);
        }

        protected override void SpecificActionAfterCalibration()
        {
            SetPlayersState(IcePlayer.EPlayerState.FreeMoving);

            SetActionButtonEnable(false);
        }

        private IEnumerator TutorialMovement()
        {
            // Stacking stays off during the move prompt. SetAllowStacking, passed as the jump
            // prompt's callback, turns it back on to the rules' value.
            for (int i = 0; i < IceSceneContext.PlayerManager.PlayerCount; i++)
            {
                ((IcePlayer)IceSceneContext.PlayerManager.Players[i]).AllowStacking = false;
            }

            yield return PlayControlAnimation("MoveTutorial");

            yield return new WaitForSeconds(3);

            yield return PlaySecundaryControlAnimation("JumpTutorial", IceSceneContext.IceRules.SecundaryControlHoldTime, SetAllowStacking);

            yield return new WaitForSeconds(IceRules.Instance.JumpTutorialPractice);

            // Started without waiting, so the practice-round end event is raised at once and the
            // wall breaks WallBreakDelay later.
            StartCoroutine(CrumbleWall());

            KNEvents.Instance.Raise(new PracticeRoundEndEvent());
        }

        private IEnumerator CrumbleWall()
        {
            yield return new WaitForPlatypusRealtime(IceRules.Instance.WallBreakDelay);

            m_TutorialWall.PlayBackExplosion();
        }

        public void SetAllowStacking()
        {
            SceneContext.PlayerManager.ForEach<IcePlayer>((p) =>
            {
                p.AllowStacking = IceRules.Instance.AllowStacking;
            });
        }

        public void SetupNextTip()
        {
            if (!m_UseServerTips)
            {
                return;
            }
            // Once the list is exhausted, each call sends null; with two tips the calls give tip
            // 0, tip 1, then null every time.
            if (m_CurrentTipsIndex >= m_Tips.Count)
            {
                IceSceneContext.ServerUI.SetupRoundTip(null);
                return;
            }

            IceSceneContext.ServerUI.SetupRoundTip(m_Tips[m_CurrentTipsIndex]);
            ++m_CurrentTipsIndex;
        }
    }
}
