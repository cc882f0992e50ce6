using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// The transition of an animator's controller on a trigger: when the trigger is set, the animator
    /// plays the state and the trigger is used up, as the engine's transitions do.
    /// </summary>
    public class TriggerTransition : MonoBehaviour
    {
        public string Trigger;
        public string State;

        private void Update()
        {
            Animator animator = GetComponent<Animator>();
            if (animator.GetBool(Trigger))
            {
                animator.ResetTrigger(Trigger);
                animator.Play(State);
            }
        }
    }
}
