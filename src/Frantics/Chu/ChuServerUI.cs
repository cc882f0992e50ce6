/*
 * Drives the Chu server UI. It shows or hides the ground warning, raising a ReachedWarning event
 * each time the warning is shown. It also keeps one clock-style pulling progress bar per player
 * that follows that player on screen. PlayersCreated must run once the player manager holds all
 * players and before ShowPullingProgressBar. ShowPullingProgressBar looks bars up by player id as
 * a list index, so ids have to match the order in which Players was enumerated.
 */
using System.Collections.Generic;
using Frantics.Chu;
using Frantics.Core;
using Frantics.UI;
using Frantics.UIServer;
using GalvoNor;
using LansaRex.Trophies;
using UnityEngine;

namespace Frantics.Chu
{
    public class ChuServerUI : UIServerGameSpecific, IChuSceneContextInjector
    {
        public ChuServerSceneContext ChuSceneContext { get; set; }

        [SerializeField]
        private GameObject m_GroundWarningContainer = null;

        [Header("Pulling progress bar")]
        [SerializeField]
        private CountdownUI m_PullingProgressBarPrefab = null;
        [SerializeField]
        private Transform m_PullingProgressBarContainer = null;
        private List<CountdownUI> m_PullingProgressBars = new List<CountdownUI>();

        public class ReachedWarning : KNBaseEvent
        {
            public ReachedWarning() : base() { }
        }

        public enum EServerUIState { CUSTOM = 2, }

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);

            CreateState(EServerUIState.CUSTOM, null, OnEnterCustomToGame, null);
        }

        public void PlayersCreated()
        {
            foreach (var player in ChuSceneContext.PlayerManager.Players)
            {
                // Passing false places the bar by its local values under the container instead of
                // keeping its prefab world position.
                CountdownUI progressBar = Instantiate(m_PullingProgressBarPrefab, m_PullingProgressBarContainer, false);
                progressBar.ScaleFactor = 0.5f;
                progressBar.PlayCountdownSound = false;
                progressBar.CameraShake = false;
                UIFollower uiFollower = progressBar.gameObject.AddComponent<UIFollower>();
                uiFollower.GameObjectToFollow = player.transform;
                uiFollower.RunOnUpdate = true;
                uiFollower.Offset = ChuRules.Instance.RotaryOffset;

                m_PullingProgressBars.Add(progressBar);
            }
        }

        private void OnEnterCustomToGame(FSMState fromState)
        {

        }

        public void ShowGroundWarning(bool show)
        {
            m_GroundWarningContainer.SetActive(show);

            if (show)
            {
                // Raised on every call with show true, including repeated calls while the warning
                // is already visible.
                KNEvents.Instance.Raise(new ReachedWarning());
            }
        }

        public void ShowPullingProgressBar(int playerId, bool show)
        {
            if (show)
            {
                m_PullingProgressBars[playerId].gameObject.SetActive(true);
                // Each show restarts the countdown from DefaultChutePullDuration, read from the
                // scene context's rules rather than from ChuRules.Instance.
                m_PullingProgressBars[playerId].ShowCountdownWithSeconds(ChuSceneContext.ChuRules.DefaultChutePullDuration, CountdownUI.CountdownStyle.CLOCK);
            }
            else
            {
                m_PullingProgressBars[playerId].gameObject.SetActive(false);
            }
        }
    }
}
