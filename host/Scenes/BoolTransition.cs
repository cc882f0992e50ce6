using UnityEngine;

namespace Host.Scenes
{
    /// <summary>
    /// The transition of an animator's controller into one state: when the bool parameter of the
    /// state's name is set, the animator plays that state (and the engine calls its clip's events).
    /// </summary>
    public class BoolTransition : MonoBehaviour
    {
        public string State;

        private bool m_Set;

        private void Update()
        {
            Animator animator = GetComponent<Animator>();
            bool set = animator.GetBool(State);
            if (set && !m_Set)
            {
                animator.Play(State);
            }
            m_Set = set;
        }
    }
}
