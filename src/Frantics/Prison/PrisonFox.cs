/*
 * Plays the fox's Anticipation and Cut animator triggers when PrisonGameState raises
 * TriggerAnticipation on entering its countdown and TriggerCut after the hold result. The required
 * Animator is cached in Awake before the listeners are added.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Prison
{
    [RequireComponent(typeof(Animator))]
    public class PrisonFox : BaseGameObject
    {
        private Animator m_Animator;

        protected override void Awake()
        {
            base.Awake();

            m_Animator = GetComponent<Animator>();

            KNEvents.Instance.AddListener<PrisonGameState.TriggerAnticipation>(OnTriggerAnticipation);
            KNEvents.Instance.AddListener<PrisonGameState.TriggerCut>(OnTriggerCut);
        }

        void OnTriggerAnticipation(PrisonGameState.TriggerAnticipation e)
        {
            m_Animator.SetTrigger("Anticipation");
        }

        void OnTriggerCut(PrisonGameState.TriggerCut e)
        {
            m_Animator.SetTrigger("Cut");
        }
    }
}
