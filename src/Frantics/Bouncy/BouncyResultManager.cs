/*
 * On GameplayStartEvent, stores the player count and schedules a check m_TimeLimit seconds later.
 * That check raises a GameplayResultEvent naming index 0 as the winner. The listener is removed in
 * OnDestroy.
 */
using Frantics.Core;
using GalvoNor;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyResultManager : BaseGameObject, IBouncySceneContextInjector
    {
        public BouncySceneContext BouncySceneContext { get; set; }

        private int m_NumbersOfPlayers;

        [SerializeField]
        private int m_TimeLimit = 5;

        protected override void Awake()
        {
            base.Awake();

            KNEvents.Instance.AddListener<GameplayStartEvent>(OnStartGameplay);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<GameplayStartEvent>(OnStartGameplay);
        }

        private void OnStartGameplay(GameplayStartEvent e)
        {
            m_NumbersOfPlayers = e.NumberOfPlayers;

            // Invoke looks the method up by its name string, so renaming OnTimeLimitFinished
            // silently stops the check.
            Invoke("OnTimeLimitFinished", m_TimeLimit);
        }

        private void OnTimeLimitFinished()
        {
            CheckWinCondition();
        }

        private void CheckWinCondition()
        {
            KNEvents.Instance.Raise(new GameplayResultEvent() { sender = gameObject, PlayerWinnersIndex = new int[] { 0 } });
        }
    }
}
