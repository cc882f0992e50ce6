/*
 * Runs a randomised spike-raising sequence over a fixed list of spike traps for the length of a
 * round. StartRound lowers every spike, sets the round flag and starts the Round coroutine.
 * EndRound lowers them again, clears the flag and stops the coroutine. In each turn of that
 * coroutine the set of chosen spikes grows by at most one, drawn from a shuffled queue. Chosen
 * spikes that are still lowered show a warning, and then all chosen spikes are raised. Growth
 * stops once only m_NumberFreeSpotsAtEnd spikes are left unchosen.
 */
using Frantics.Bouncy;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncySpikeManager : MonoBehaviour
    {
        [SerializeField, Header("Scene references")]
        private List<BouncySpikeTrap> m_Spikes = null;

        [Header("Configuration")]
        [SerializeField]
        private float m_StartRoundDelayDuration = 6f;
        [SerializeField]
        private float m_StartTurnDelayDuration = 1.5f;
        [SerializeField]
        private float m_WarningDuration = 3f;
        [SerializeField]
        private float m_EndTurnDelayDuration = 3f;

        [SerializeField]
        private bool m_LowerAllEachTurn = false;
        [SerializeField]
        private bool m_LowerAllEachTurnChangesSpikes = false;
        [SerializeField]
        private int m_NumberSpikesFirstTurn = 1;
        [SerializeField]
        private int m_NumberFreeSpotsAtEnd = 1;

        private bool m_RoundActive = false;

        public void Initialise()
        {
            SetAllSpikes(false);
        }

        public void StartRound(int round)
        {
            SetAllSpikes(false);
            m_RoundActive = true;
            // The coroutine is started only when this GameObject itself is active, but the round
            // flag is set either way.
            if (gameObject.activeSelf)
                StartCoroutine(Round());
        }

        public void EndRound()
        {
            SetAllSpikes(false);
            m_RoundActive = false;
            StopAllCoroutines();
        }

        private void SetAllSpikes(bool raise)
        {
            foreach (BouncySpikeTrap spike in m_Spikes)
            {
                spike.SetActive(raise);
            }
        }

        private IEnumerator Round()
        {
            yield return new WaitForSeconds(m_StartRoundDelayDuration);

            // The spikes are shuffled by ordering each one on a random integer key. The queue then
            // hands out distinct spikes, so each Dequeue takes one that has not been used yet.
            Queue<BouncySpikeTrap> spikePool = new Queue<BouncySpikeTrap>(from x in m_Spikes
                                                                          orderby Random.Range(0, int.MaxValue)
                                                                          select x);

            List<BouncySpikeTrap> spikesToRaise = new List<BouncySpikeTrap>();
            // This runs m_NumberSpikesFirstTurn - 1 times because the first loop pass adds one
            // more spike. For example, a value of 1 adds none here and raises one spike on the
            // first turn, and a value of 0 or less also adds none.
            for (int i = 0; i < m_NumberSpikesFirstTurn - 1; i++)
            {
                spikesToRaise.Add(spikePool.Dequeue());
            }

            // The flag is checked only between turns, so EndRound's StopAllCoroutines is what
            // actually halts a turn in progress.
            while (m_RoundActive)
            {
                if (m_LowerAllEachTurn)
                {
                    SetAllSpikes(false);
                    // With this option, a fresh shuffle picks the same number of spikes, possibly
                    // different ones; without it, the same spikes are raised again after being
                    // lowered.
                    if (m_LowerAllEachTurnChangesSpikes)
                    {
                        int spikesCount = spikesToRaise.Count;

                        spikesToRaise = new List<BouncySpikeTrap>();
                        spikePool = new Queue<BouncySpikeTrap>(from x in m_Spikes
                                                               orderby Random.Range(0, int.MaxValue)
                                                               select x);
                        for (int i = 0; i < spikesCount; i++)
                        {
                            spikesToRaise.Add(spikePool.Dequeue());
                        }
                    }
                }

                // Example: with 5 spikes, 3 chosen and 1 free spot at end, 2 > 1, so a fourth
                // spike is added. With 4 chosen, 1 > 1 fails and the chosen set stops growing.
                int freeSlotsCount = m_Spikes.Count - spikesToRaise.Count;
                if (freeSlotsCount > m_NumberFreeSpotsAtEnd)
                {
                    spikesToRaise.Add(spikePool.Dequeue());
                }

                yield return new WaitForSeconds(m_StartTurnDelayDuration);
                foreach (BouncySpikeTrap spikeTrap in spikesToRaise)
                {
                    // The warning appears only on spikes not yet raised; SetActive(true) on the
                    // trap hides it again.
                    if (!spikeTrap.IsActive)
                    {
                        spikeTrap.ShowRaiseWarning(true);
                    }
                }

                yield return new WaitForSeconds(m_WarningDuration);
                foreach (BouncySpikeTrap spikeTrap in spikesToRaise)
                {
                    spikeTrap.SetActive(true);
                }

                yield return new WaitForSeconds(m_EndTurnDelayDuration);
            }
        }
    }
}
