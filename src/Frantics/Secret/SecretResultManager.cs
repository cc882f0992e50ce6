/*
 * Ends the round on a timer: when gameplay starts it schedules a check m_TimeLimit seconds later.
 * That check raises a GameplayResultEvent naming player index 0 as the only winner.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Secret
{
    public class SecretResultManager : MonoBehaviour
    {
        [SerializeField]
        private int m_TimeLimit = 5;

        private int m_NumbersOfPlayers;

        private void Awake()
        {
            KNEvents.Instance.AddListener<GameplayStartEvent>( OnStartGameplay );
        }

        private void OnDestroy()
        {
            KNEvents.Instance.RemoveListener<GameplayStartEvent>( OnStartGameplay );
        }

        private void OnStartGameplay( GameplayStartEvent e )
        {
            m_NumbersOfPlayers = e.NumberOfPlayers;

            // Invoke finds the method by its name string, so renaming OnTimeLimitFinished breaks
            // this call.
            Invoke( "OnTimeLimitFinished", m_TimeLimit );
        }

        private void OnTimeLimitFinished()
        {
            CheckWinCondition();
        }

        private void CheckWinCondition()
        {
            KNEvents.Instance.Raise( new GameplayResultEvent()
            {
                sender = gameObject,
                PlayerWinnersIndex = new int[] { 0 }
            } );
        }
    }
}
