/*
 * Runs the Pass tutorial on the server when the config enables it. StartTutorialFlow plays a
 * one-time intro on its first call, then StartFlow gives the bomb holder the action button and
 * starts the bomb. Later calls skip the intro and go straight to StartFlow.
 */
using Frantics.Core;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using GalvoNor;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityDBG;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityDBG.D;

namespace Frantics.Pass
{
    public class PassTutorial : BaseTutorial, IPassSceneContextInjector
    {
        public PassServerSceneContext PassSceneContext { get; set; }

        /// <summary>
        /// Set on the first StartTutorialFlow call so the intro plays once per instance.
        /// </summary>
        bool m_PlayedTutorial;
        
        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            //run tutorial only if it is enabled in the config
            if (!SceneContext.Config.IsTutorial)
            {
                // Only this component is disabled. Its methods can still be called.
                enabled = false;
                return;
            }
        }

        public IEnumerator StartTutorialFlow()
        {
            if (!m_PlayedTutorial)
            {
                m_PlayedTutorial = true;
                SetActionButtonEnable(false);
                SetClientUIStates(UIClientStates.EMPTY);

                // Waits one second of real time, then StartFlow runs from the animation's
                // completion callback.
                yield return new WaitForPlatypusRealtime(1.0f);
                yield return PlaySecundaryControlAnimation("PressButton", PassRules.Instance.TutorialAnimationHoldDuration, () => StartFlow());
            }
            else
            {
                StartFlow();
            }
        }

        public void StartFlow()
        {
            // Only the current bomb holder gets the action-button UI, before buttons are enabled
            // and the bomb flow starts.
            PassSceneContext.PassBomb.CurrentPlayer.BaseClientState.UIState = UIClientStates.ACTION_BUTTON;

            SetActionButtonEnable(true);
            PassSceneContext.PassBomb.StartFlow();
        }
    }
}
